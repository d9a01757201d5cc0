using System.Collections.Generic;

namespace Brivodex.InTrees.Implements {
   /// <summary>
   /// This particular stop criterion does not pre-stop the construction, instead it let the tree grow untill there are no
   /// node test left, or untill the node is pure. 
   /// </summary>
   public class NaturalStoppingCriterium : IStoppingCriterion, IBrivodex {
      #region IStoppingCriterion Members

      /// <summary>
      /// Returns wheter or not to stop the construction of the tree.
      /// This configuration runs until the DataTable is pure or shouldTerminate is true.
      /// </summary>
      /// <param name="dataTable"></param>
      /// <param name="shouldTerminate"></param>
      /// <returns></returns>
      public bool Stop(IDataTable dataTable, ref bool shouldTerminate) {
         // Stop when dataTable holds at most one instance
         if (dataTable.InstanceCount <= 1) {
            // A node with zero or one instance cannot be split further, so growth stops before the
            // target counts are read.
            return true;
         }

         // Stop when there is no target variation
         if (isSingleTarget(dataTable)) {
            return true;
         }

         // Stop when termination has been requested.
         if (shouldTerminate) return true;

         return false;
      }

      /// <summary>
      /// Adds the out-of-tests check to the basic criterion; an empty test list stops even when the
      /// node is impure and large.
      /// </summary>
      public bool Stop(IDataTable dataTable, List<INodeTest> nodeTests, ref bool shouldTerminate) {
         // Stop when there are no node tests left.
         if (nodeTests.Count == 0) {
            return true;
         }

         // Falls back to the size, purity and termination checks when tests remain.
         return Stop(dataTable, ref shouldTerminate);
      }
      #endregion

      /// <summary>
      /// Checks wheter or not the dataTable contains more than one class.
      /// </summary>
      /// <param name="dataTable"></param>
      /// <returns></returns>
      private bool isSingleTarget(IDataTable dataTable) {
         // Check if all the Targets are the same
         bool IsSameTarget = true;
         // The target counts of this table are read; a class with a zero count is ignored, so the
         // table is single-target when at most one count is non-zero, including when all counts
         // are zero.
         IOneFeatureData targets = ((ITargets)dataTable).Targets;
         int[] counters = targets.FeatureStatistics.counts;
         bool foundOneTarget = false;
         foreach (int numberOfSameTargets in counters) {
            if (numberOfSameTargets != 0) {
               if (foundOneTarget) {
                  IsSameTarget = false;
                  break;
               } else {
                  foundOneTarget = true;
               }
            }
         }
         return IsSameTarget;
      }
   }
}
