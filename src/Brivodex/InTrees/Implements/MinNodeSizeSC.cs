using System.Collections.Generic;

namespace Brivodex.InTrees.Implements {
   /// <summary>
   /// This stop criterion stops when the size of the node is lower than a specified value.
   /// </summary>
   public class MinNodeSizeSC : IStoppingCriterion, IBrivodex {
      /// <summary>
      /// Nodes with fewer instances than this become leaves; a value of 0 or 1 never stops anything
      /// the natural criterion would not already stop.
      /// </summary>
      int minNodeSize;
      private NaturalStoppingCriterium naturalSC = new NaturalStoppingCriterium();

      /// <summary>
      /// Constructor with configurable minimum node size.
      /// </summary>
      /// <param name="minNodeSize"></param>
      public MinNodeSizeSC(int minNodeSize) {
         this.minNodeSize = minNodeSize;
      }
      #region IStoppingCriterion Members

      public bool Stop(IDataTable dataTable, ref bool shouldTerminate) {
         // The natural criterion is checked first, so pure, tiny, test-less or cancelled nodes
         // stop regardless of minNodeSize.
         bool stop = naturalSC.Stop(dataTable, ref shouldTerminate);
         if (stop == false) {
            // Stop when size of node is smaller than minNodeSize
            stop = dataTable.InstanceCount < minNodeSize;
         }
         return stop;
      }

      public bool Stop(IDataTable dataTable, List<INodeTest> nodeTests, ref bool shouldTerminate) { 
         bool stop = naturalSC.Stop(dataTable, nodeTests, ref shouldTerminate);
         if (stop == false) {
           // Stop when size of node is smaller than minNodeSize
            stop = dataTable.InstanceCount < minNodeSize;
         }
         return stop;
      }

      #endregion
   }
}
