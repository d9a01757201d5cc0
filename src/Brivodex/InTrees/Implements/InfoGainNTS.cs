using System;
using System.Collections.Generic;

namespace Brivodex.InTrees.Implements {
   /// <summary>Rates a test by its information gain, or by its gain ratio.</summary>
   public class InfoGainNTS : INodeTestSelector, IBrivodex {
      bool gainRatio;

      public InfoGainNTS( bool gainRatio ) {
         this.gainRatio = gainRatio;
      }

      /// <summary>The test with the highest rate; the list is sorted by rate.</summary>
      public INodeTest SelectTest( List<INodeTest> nodeTests, IDataTable dataTable, ref bool shouldTerminate ) {
         INodeTest maxTest = null;
         foreach (INodeTest nodeTest in nodeTests) {
            if (shouldTerminate)
               break;
            RateTest( nodeTest, dataTable, ref shouldTerminate );
            if (maxTest == null || nodeTest.TestRate > maxTest.TestRate)
               maxTest = nodeTest;
         }
         nodeTests.Sort( new NodeTestComparer() );
         return maxTest;
      }

      /// <summary>
      /// Info of the node less the info of its children; with gain ratio divided by the entropy of
      /// the children's shares when that is above 0.
      /// </summary>
      public double RateTest( INodeTest nodeTest, IDataTable dataTable, ref bool shouldTerminate ) {
         List<int[]> childCounts = new List<int[]>();
         IDataTable[] children = nodeTest.SplitData( dataTable, ref shouldTerminate );
         double[] shares = new double[children.Length];
         for (int i = 0; i < children.Length; i++) {
            childCounts.Add( ( ( ITargets )children[i] ).Targets.FeatureStatistics.counts );
            shares[i] = ( double )children[i].InstanceCount / dataTable.InstanceCount;
         }
         double rate = Tools.Info( ( ( ITargets )dataTable ).Targets.FeatureStatistics.counts ) - Tools.Info( childCounts );
         double splitInfo = Tools.Entropy( shares );
         if (gainRatio && splitInfo > 0)
            rate /= splitInfo;
         nodeTest.TestRate = rate;
         return rate;
      }
   }
}
