/*
 * Diagnostic log levels, numbered from 0 for Off through 7 for Verbose in declaration order.
 */
using System;

namespace Platform.Diagnostics
{
    enum DiagnosticLogLevel
    {
        Off,
        Performance,
        Critical,
        Exception,
        Error,
        Warning,
        Info,
        Verbose
    }
}
