using System;
using System.Linq;
using System.Text;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class DataPoint
    {
        public DataPoint()    // need for serializer
        {

        }
        public DataPoint(double minutesArg, double price)
        {
            T = minutesArg;
            P = price;
        }

        // Properties (short for minimizing the serialized object);
        public double T { get; set; }   // time elapsed since start in minutes
        public double P { get; set; }   // price

        #region overrides

        public static bool operator ==(DataPoint a, DataPoint b)
        {
            // Return true if the fields match:
            if (object.ReferenceEquals(a, b))
                return true;   // handles case of both a and b null
			// Casting to object keeps these null checks from calling this operator again and
			// recursing.
			if (((object)a == null) || ((object)b == null))
				return false;
            // The doubles are compared exactly, so a point whose P or T is NaN equals only the
            // same reference.
            return (a.P == b.P) && (a.T == b.T);
        }

        public static bool operator !=(DataPoint a, DataPoint b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            StringBuilder res = new StringBuilder();
            // base.ToString gives the full type name, and numbers follow the current culture, e.g.
            // "ValmeTec.Phone.FinanceServices.Models.DataPoint: P: 12.5: T: 30".
            res.Append(base.ToString() + ": ");
            res.Append("P: " + this.P + ": ");
            res.Append("T: " + this.T);
            return res.ToString();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
