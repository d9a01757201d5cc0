// Stand-in for the outside TutorialPrg assembly that InTreesPrg loads: it holds only the
// "Validated SSV decision tree" machine, an INTREE with binary tests and Gini in place of the SSV
// criterion, the natural stopping criterion and automatically validated Pruning2.
using Brivodex;
using Brivodex.InTrees;
using Brivodex.InTrees.Implements;

namespace TutorialPrg {
   [MachineAttribute( "Validated SSV decision tree", typeof( MetaTree2Config ) )]
   public class ValidatedSSVTree : MetaTree2 {
      public ValidatedSSVTree() : base( new BinaryTestGenerator(), new Gini() ) {
      }
   }
}
