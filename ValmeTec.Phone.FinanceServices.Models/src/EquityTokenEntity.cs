/*
 * Pairs a token string with the DateTime at which it expires.
 */
using System;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class EquityTokenEntity
    {
        public string Token { get; set; }

        public DateTime ExpireDate { get; set; }
    }
}
