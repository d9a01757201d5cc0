using System.Collections.Generic;

namespace Brivodex.InTrees.Implements {
   /// <summary>
   /// Stops as the natural criterion does, or when the largest class share of the node is at least
   /// the threshold.
   /// </summary>
   public class NodePuritySC : IStoppingCriterion, IBrivodex {
      double threshold;
      NaturalStoppingCriterium naturalSC = new NaturalStoppingCriterium();

      public NodePuritySC( double threshold ) {
         this.threshold = threshold;
      }

      public bool Stop( IDataTable dataTable, ref bool shouldTerminate ) {
         return naturalSC.Stop( dataTable, ref shouldTerminate ) || Pure( dataTable );
      }

      public bool Stop( IDataTable dataTable, List<INodeTest> nodeTests, ref bool shouldTerminate ) {
         return naturalSC.Stop( dataTable, nodeTests, ref shouldTerminate ) || Pure( dataTable );
      }

      bool Pure( IDataTable dataTable ) {
         int largest = 0;
         foreach (int count in ( ( ITargets )dataTable ).Targets.FeatureStatistics.counts)
            if (count > largest)
               largest = count;
         return ( double )largest / dataTable.InstanceCount >= threshold;
      }
   }
}
