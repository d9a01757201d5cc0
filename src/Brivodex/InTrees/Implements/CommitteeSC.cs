/*
 * Combines stopping criteria. Stop asks them in list order and returns at the first answer that
 * settles the result, so the criteria after it are never called.
 */
using System.Collections.Generic;

namespace Brivodex.InTrees.Implements {
   /// <summary>Stops when all (OP_AND) or any (OP_OR) of its criteria stop.</summary>
   public class CommitteeSC : IStoppingCriterion, IBrivodex {
      public static byte OP_AND = 0, OP_OR = 1;

      List<IStoppingCriterion> criteria;
      byte op;

      public CommitteeSC( List<IStoppingCriterion> criteria, byte op ) {
         this.criteria = criteria;
         this.op = op;
      }

      public bool Stop( IDataTable dataTable, ref bool shouldTerminate ) {
         return Stop( dataTable, null, ref shouldTerminate );
      }

      /// <summary>Without node tests (null) each criterion is asked without them.</summary>
      public bool Stop( IDataTable dataTable, List<INodeTest> nodeTests, ref bool shouldTerminate ) {
         foreach (IStoppingCriterion criterion in criteria) {
            bool stop = nodeTests == null ? criterion.Stop( dataTable, ref shouldTerminate )
                                          : criterion.Stop( dataTable, nodeTests, ref shouldTerminate );
            if (stop == ( op == OP_OR ))
               return stop;
         }
         // Reached when no criterion settled the result early. An empty list gives true under
         // OP_AND and false under OP_OR.
         return op == OP_AND;
      }
   }
}
