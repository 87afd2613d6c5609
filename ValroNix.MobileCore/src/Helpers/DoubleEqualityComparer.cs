/*
 * Compares doubles within a fixed tolerance, for use as a generic or non-generic equality
 * comparer; the explicit interface members forward to the public Equals and GetHashCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValroNix.MobileCore.Helpers
{
    public class DoubleEqualityComparer : IEqualityComparer, IEqualityComparer<double>
    {
        public double Tolerance { get; private set; }

        public DoubleEqualityComparer(double tolerance)
        {
            this.Tolerance = tolerance;
        }
        public int GetHashCode(object obj)
        {
            // Non-double objects, including null, all hash to 0.
            if (obj is double)
                return GetHashCode((double)obj);
            return 0;
        }

        #region IEqualityComparer<double> Members

        /// <summary>
        /// The difference must be strictly below Tolerance: with a tolerance of 0.01, 1.000 and
        /// 1.005 are equal, but 1.00 and 1.02 are not.
        /// </summary>
        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) < this.Tolerance;
        }

        public int GetHashCode(double obj)
        {
            return (obj.GetHashCode());
        }

        #endregion

        #region IEqualityComparer<double> Members

        bool IEqualityComparer<double>.Equals(double x, double y)
        {
            return Equals(x, y);
        }

        int IEqualityComparer<double>.GetHashCode(double obj)
        {
            return GetHashCode(obj);
        }

        #endregion

        #region IEqualityComparer Members

        bool IEqualityComparer.Equals(object x, object y)
        {
            // Returns false unless both arguments are boxed doubles.
            return (x is double && y is double) && Equals((double)x, (double)y);
        }

        int IEqualityComparer.GetHashCode(object obj)
        {
            return GetHashCode(obj);
        }

        #endregion
    }
}
