/*
 * Holds data in memory. DataTable stores rows of floats and sees them through an index array, so
 * Select makes views that share rows. OneFeatureData holds one column together with counts of its
 * nominal values. VectorEnumerator is the cursor both hand out: it refills one reusable buffer on
 * each GoToInstance and flags NaN entries as missing. Nominal values are stored as float codes
 * that index the Feature's value list.
 */
using System;
using System.Collections.Generic;

namespace Brivodex {
   /// <summary>A feature with its nominal values; none for a continuous one.</summary>
   public class Feature : IFeature, IBrivodex {
      List<string> values;

      public Feature( List<string> values ) {
         this.values = values;
      }

      public int NrValues {
         get {
            // Zero values marks a continuous feature, and both OneFeatureData and the test
            // generators branch on this.
            return values.Count;
         }
      }

      public string Value( int index ) {
         return values[index];
      }
   }

   /// <summary>Refills its buffers from the given function; NaN values are missing.</summary>
   internal class VectorEnumerator : IVectorEnumerator {
      float[] vector;
      bool[] missing;
      Action<int, float[]> fill;

      internal VectorEnumerator( int length, Action<int, float[]> fill ) {
         vector = new float[length];
         missing = new bool[length];
         this.fill = fill;
      }

      public float[] Vector {
         get {
            return vector;
         }
      }

      public bool[] Missing {
         get {
            return missing;
         }
      }

      public void GoToInstance( int index ) {
         // The same arrays are overwritten on every call, so callers must copy any values they
         // want to keep.
         fill( index, vector );
         for (int i = 0; i < vector.Length; i++)
            missing[i] = float.IsNaN( vector[i] );
      }
   }

   /// <summary>
   /// Rows of feature values with the class last, or a view over some of them; the rows are shared.
   /// </summary>
   public class DataTable : IDataTable, ITargets, IBrivodex {
      List<float[]> rows;
      int[] index;
      List<IFeature> featuresInfo;
      IFeature targetInfo;
      IOneFeatureData targets;

      public DataTable( List<float[]> rows, List<IFeature> featuresInfo, IFeature targetInfo, int[] index ) {
         this.rows = rows;
         this.featuresInfo = featuresInfo;
         this.targetInfo = targetInfo;
         this.index = index;
      }

      public int InstanceCount {
         get {
            // The count comes from the index, not from the rows, so a view reports only its
            // selected instances.
            return index.Length;
         }
      }

      public List<IFeature> FeaturesInfo {
         get {
            return featuresInfo;
         }
      }

      public IOneFeatureData Targets {
         get {
            // Built on first access and cached, so later calls return the same object.
            if (targets == null) {
               float[] values = new float[index.Length];
               // The class sits at position featuresInfo.Count, right after the feature values in
               // each row.
               for (int i = 0; i < index.Length; i++)
                  values[i] = rows[index[i]][featuresInfo.Count];
               targets = new OneFeatureData( targetInfo, values );
            }
            return targets;
         }
      }

      public IVectorEnumerator InstanceEnumerator() {
         // Only the first featuresInfo.Count values are copied, which leaves the class out; i is a
         // position in this view, mapped to a row through index.
         return new VectorEnumerator( featuresInfo.Count, ( i, vector ) => Array.Copy( rows[index[i]], vector, vector.Length ) );
      }

      /// <summary>Those instances of this table, as a view over the same rows.</summary>
      public IDataTable Select( List<int> instances ) {
         // Positions are mapped through this view's index, so views of views point at the original
         // rows: with index {4,7,9}, Select {0,2} gives {4,9}.
         return new DataTable( rows, featuresInfo, targetInfo, instances.ConvertAll( i => index[i] ).ToArray() );
      }
   }

   /// <summary>The values of one feature over a set of instances.</summary>
   public class OneFeatureData : IOneFeatureData, IBrivodex {
      IFeature featureInfo;
      float[] values;
      FeatureStatistics statistics = new FeatureStatistics();

      public OneFeatureData( IFeature featureInfo, float[] values ) {
         this.featureInfo = featureInfo;
         this.values = values;
         statistics.counts = new int[featureInfo.NrValues];
         // Counts exist only for nominal features; each non-NaN value is cast to int and used as
         // the code, and a code outside 0..NrValues-1 throws.
         if (featureInfo.NrValues > 0)
            foreach (float value in values)
               if (!float.IsNaN( value ))
                  statistics.counts[( int )value]++;
      }

      public int InstanceCount {
         get {
            return values.Length;
         }
      }

      public IFeature FeatureInfo {
         get {
            return featureInfo;
         }
      }

      public FeatureStatistics FeatureStatistics {
         get {
            return statistics;
         }
      }

      public IVectorEnumerator InstanceEnumerator() {
         return new VectorEnumerator( 1, ( i, vector ) => vector[0] = values[i] );
      }

      /// <summary>The vector holds the values of all instances.</summary>
      public IVectorEnumerator FeatureEnumerator() {
         // Every GoToInstance copies the whole column, whatever index it is given.
         return new VectorEnumerator( values.Length, ( i, vector ) => Array.Copy( values, vector, values.Length ) );
      }

      public IOneFeatureDataBuilder CopyStructure( int count ) {
         return new OneFeatureDataBuilder( featureInfo, count );
      }
   }

   public class OneFeatureDataBuilder : IOneFeatureDataBuilder, IBrivodex {
      IFeature featureInfo;
      List<float> values;

      public OneFeatureDataBuilder( IFeature featureInfo, int count ) {
         this.featureInfo = featureInfo;
         // The count only sets the capacity; Build returns just the values that were added.
         values = new List<float>( count );
      }

      public void AddValue( float value ) {
         values.Add( value );
      }

      public IDataSet Build() {
         return new OneFeatureData( featureInfo, values.ToArray() );
      }
   }
}
