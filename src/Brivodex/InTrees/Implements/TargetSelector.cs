namespace Brivodex.InTrees.Implements {
   /// <summary>Selects the majority class of the node.</summary>
   public class TargetSelector : ITargetSelector, IBrivodex {
      public int SelectTarget( IDataTable dataTable, ref bool shouldTerminate ) {
         return Tools.MajorityClass( dataTable, ref shouldTerminate );
      }
   }
}
