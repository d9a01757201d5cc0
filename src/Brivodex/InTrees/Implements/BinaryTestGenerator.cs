/*
 * Generates candidate split tests from the values present in a node's data. One pass collects the
 * distinct non-missing values of each feature into sorted sets. Then every feature with at least
 * two values yields tests: continuous ones get a less-than test at each midpoint, and nominal ones
 * go through AddNominalTests. The multi-split subclass overrides AddNominalTests to give one
 * multi-way test per feature.
 */
using System;
using System.Collections.Generic;

namespace Brivodex.InTrees.Implements {
   /// <summary>
   /// Continuous features: value &lt; each midpoint of neighbouring distinct values; nominal ones:
   /// value == each value present against the rest.
   /// </summary>
   public class BinaryTestGenerator : INodeTestGenerator, IBrivodex {
      public List<INodeTest> Generate( IDataTable dataTable, ref bool shouldTerminate ) {
         int featureCount = dataTable.FeaturesInfo.Count;
         SortedSet<float>[] present = new SortedSet<float>[featureCount];
         for (int f = 0; f < featureCount; f++)
            present[f] = new SortedSet<float>();
         IVectorEnumerator enumerator = dataTable.InstanceEnumerator();
         // Setting shouldTerminate ends the pass early, and tests are then built from the values
         // seen so far.
         for (int i = 0; i < dataTable.InstanceCount && !shouldTerminate; i++) {
            enumerator.GoToInstance( i );
            for (int f = 0; f < featureCount; f++)
               if (!enumerator.Missing[f])
                  present[f].Add( enumerator.Vector[f] );
         }

         List<INodeTest> nodeTests = new List<INodeTest>();
         for (int f = 0; f < featureCount; f++) {
            // A feature with fewer than two distinct values cannot split the data.
            if (present[f].Count < 2)
               continue;
            int nrValues = dataTable.FeaturesInfo[f].NrValues;
            if (nrValues > 0) {
               AddNominalTests( nodeTests, f, present[f], nrValues );
               continue;
            }
            float previous = float.NaN;
            // The set iterates in ascending order, so each threshold lies between neighbours:
            // values 1, 3, 4 give thresholds 2 and 3.5.
            foreach (float value in present[f]) {
               if (!float.IsNaN( previous ))
                  nodeTests.Add( new FeatureTest( f, ( previous + value ) / 2, FeatureTest.LESS, 2 ) );
               previous = value;
            }
         }
         return nodeTests;
      }

      protected virtual void AddNominalTests( List<INodeTest> nodeTests, int feature, SortedSet<float> present, int nrValues ) {
         foreach (float value in present)
            nodeTests.Add( new FeatureTest( feature, value, FeatureTest.EQUAL, 2 ) );
      }
   }

   /// <summary>A nominal feature gets one test with a branch per value; continuous ones as binary.</summary>
   public class MultiSplitTestGenerator : BinaryTestGenerator {
      protected override void AddNominalTests( List<INodeTest> nodeTests, int feature, SortedSet<float> present, int nrValues ) {
         // The branch count is every declared value, not just those present; values absent from
         // this node produce empty children, which DT turns into leaves.
         nodeTests.Add( new FeatureTest( feature, 0, FeatureTest.MULTI, nrValues ) );
      }
   }
}
