/*
 * Exception type carrying only the fixed message "PD <= BT", with no other data.
 */
using System;
using Zennorio.Utils;
using MathNet.Numerics.LinearAlgebra;

namespace Zennorio.Model
{
    public class PdSmallerThanBtException : Exception
    {
        public PdSmallerThanBtException()
            : base("PD <= BT")
        {

        }
    }
}
