using System;
using System.Collections.Generic;

using System.Linq;

namespace Common
{
    public class Statistical
    {
        private bool changed;

        /// <summary>
        /// Add the specified value.
        /// </summary>
        public void addMeasure(double value)
        {
            values.Add(value);
            changed = true;
        }

        StatisticalArray values = new StatisticalArray();

        double cached_mean = double.NaN;
        double cached_dev = double.NaN;

        void recalc()
        {
            cached_mean = double.NaN;
            cached_dev = double.NaN;

            changed = false;

            if (values.Count == 0)
                return;

            cached_mean = values.Mean();
            cached_dev = values.StandardDeviation(cached_mean, 0, values.Count);
        }

        public double mean
        {
            get
            {
                if (changed) recalc();
                return cached_mean;
            }
        }
        public double dev
        {
            get
            {
                if (changed) recalc();
                return cached_dev;
            }
        }

        public override string ToString()
        {
            return string.Format("{0:0.0} +- {1:0.0}", mean, dev);
        }

        public double Discordancy(double value)
        {
            return Math.Abs(value - mean) / dev;
        }

        public int sample_count { get { return values.Count; } }
        internal class StatisticalArray : List<double>
        {
            /// <summary>
            ///  Computes the average for a list of double
            ///  </summary>
            public double Mean()
            {
                if (Count != 0)
                    return Mean(0, Count);
                else return 0;
            }

            /// <summary>
            /// Specify the average for a some elements.
            /// </summary>
            /// <param name="start">the first element.</param>
            /// <param name="end">The end element is calc, but not including.</param>
            /// <returns>The average the element.</returns>
            public double Mean(int start, int end)
            {
                double sum = 0.0;
                for (int i = start; i < end; i++)
                {
                    sum += this[i];
                }
                return sum / (end - start);
            }

            /// <summary>
            /// Populations the varience, specify all of list array.
            /// </summary>
            /// <returns>The varience.</returns>
            public double Variance()
            {
                return Variance(Mean(), 0, Count);
            }

            /// <summary>
            /// Populations the varience, specify all of list array.
            /// </summary>
            /// <returns>The varience.</returns>
            /// <param name="mean">value of the average.</param>
            public double Variance(double mean)
            {
                return Variance(mean, 0, Count);
            }

            /// <summary>
            /// Specify the varience of a part of list array.
            /// </summary>
            /// <returns>The varience.</returns>
            /// <param name="mean">the average value of this list array. Specify the average value to calc.</param>
            /// <param name="start">The start element of this list array. Specify the element to calc.</param>
            /// <param name="end">The end element of this list array. The end element is calc, but not including. Specify the element to calc.</param>
            public double Variance(double mean, int start, int end)
            {
                double sum = 0.0;
                for (int i = start; i < end; i++)
                {
                    sum += Math.Pow(this[i] - mean, 2);
                }

                int count = (end - start);

                if (start > 0)
                    count--;
                return sum / count;
            }

            /// <summary>
            /// Calculates the standard deviation.
            /// </summary>
            /// <returns>The standard deviation.</returns>
            public double StandardDeviation()
            {
                if (Count != 0)
                    return StandardDeviation(0, Count);
                else return 0;
            }

            /// <summary>
            /// Specify the standard deviation of a part of list array.
            /// </summary>
            /// <returns>The standard deviation.</returns>
            /// <param name="start">The start element of this list array. Specify the element to calc.</param>
            /// <param name="end">The end element of this list array. The end element is calc, but not including. Specify the element to calc.</param>
            public double StandardDeviation(int start, int end)
            {
                double mean = Mean(start, end);
                return StandardDeviation(mean, start, end);
            }
            /// <summary>
            /// Specify the standard deviation of a part of list array.
            /// </summary>
            /// <returns>The standard deviation.</returns>						
            /// <param name="mean">the average value of this list array. Specify the average value to calc.</param>
            /// <param name="start">The start element of this list array. Specify the element to calc.</param>
            /// <param name="end">The end element of this list array. The end element is calc, but not including. Specify the element to calc.</param>
            public double StandardDeviation(double mean, int start, int end)
            {
                return Math.Sqrt(Variance(mean, start, end));
            }
        }
    }
}
