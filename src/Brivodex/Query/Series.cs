/*
 * Collects values under names and reports the mean and spread of each series, in name order, since
 * a SortedDictionary holds them.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Brivodex.Query {
   /// <summary>Named series of values.</summary>
   public class Series : IBrivodex {
      SortedDictionary<string, List<double>> series = new SortedDictionary<string, List<double>>();

      public void Add( string name, double value ) {
         if (!series.ContainsKey( name ))
            series[name] = new List<double>();
         series[name].Add( value );
      }

      /// <summary>
      /// An unknown name throws KeyNotFoundException from the dictionary indexer.
      /// </summary>
      public double Mean( string name ) {
         double sum = 0;
         foreach (double value in series[name])
            sum += value;
         return sum / series[name].Count;
      }

      /// <summary>A line a series: name, mean, standard deviation and number of values.</summary>
      public string ToStringAllSeries() {
         StringBuilder text = new StringBuilder();
         foreach (KeyValuePair<string, List<double>> values in series) {
            double mean = Mean( values.Key );
            double squares = 0;
            foreach (double value in values.Value)
               squares += ( value - mean ) * ( value - mean );
            // Sample deviation, dividing by n - 1, and a single value gives 0. For example, 1 and
            // 3 have mean 2, squares 2 and deviation sqrt(2 / 1) ≈ 1.4142.
            double deviation = values.Value.Count > 1 ? Math.Sqrt( squares / ( values.Value.Count - 1 ) ) : 0;
            // The numbers use the decimal separator of the current culture.
            text.AppendFormat( "{0}: mean {1:F4}, std. dev. {2:F4}, n {3}\n", values.Key, mean, deviation, values.Value.Count );
         }
         return text.ToString();
      }
   }
}
