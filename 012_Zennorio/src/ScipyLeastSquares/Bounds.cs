namespace ScipyLeastSquares
{
    /// <summary>
    /// Lower and upper bounds on the independent variables, one entry per variable; an infinite
    /// entry leaves that side of the variable unbounded.
    /// </summary>
    internal class Bounds
    {
        public double[] lb;
        public double[] ub;

        public Bounds(double[] lb, double[] ub)
        {
            this.lb = lb;
            this.ub = ub;
        }
    }
}
