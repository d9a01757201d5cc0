/*
 * Sends an instance down a branch by the value of one feature, and uses that same rule to split a
 * table into one subtable per branch. TestRate is only stored here, for a selector to set and
 * compare.
 */
using System;
using System.Collections.Generic;

namespace Brivodex.InTrees.Implements {
   /// <summary>
   /// A test on one feature: value &lt; threshold, value == a nominal value (branch 0 when true),
   /// or a branch per nominal value.
   /// </summary>
   public class FeatureTest : INodeTest, IBrivodex {
      public static byte LESS = 0, EQUAL = 1, MULTI = 2;

      int feature;
      float value;
      byte kind;
      int branches;
      double testRate;

      public FeatureTest( int feature, float value, byte kind, int branches ) {
         this.feature = feature;
         this.value = value;
         this.kind = kind;
         this.branches = branches;
      }

      public double TestRate {
         get {
            return testRate;
         }
         set {
            testRate = value;
         }
      }

      public int Branch( float[] vector, bool[] missing ) {
         if (missing[feature])
            return -1;
         // The feature's value is taken as the branch index, so for SplitData it must lie in
         // 0..branches-1.
         if (kind == MULTI)
            return ( int )vector[feature];
         if (kind == LESS)
            return vector[feature] < value ? 0 : 1;
         return vector[feature] == value ? 0 : 1;
      }

      public IDataTable[] SplitData( IDataTable dataTable, ref bool shouldTerminate ) {
         List<int>[] instances = new List<int>[branches];
         for (int b = 0; b < branches; b++)
            instances[b] = new List<int>();
         List<int> missing = new List<int>();
         IVectorEnumerator enumerator = dataTable.InstanceEnumerator();
         for (int i = 0; i < dataTable.InstanceCount; i++) {
            enumerator.GoToInstance( i );
            int branch = Branch( enumerator.Vector, enumerator.Missing );
            ( branch < 0 ? missing : instances[branch] ).Add( i );
         }
         // Instances missing the value join the branch with the most instances, and on a tie the
         // lowest index wins. For example, counts 5, 5, 2 with 3 missing give 8, 5, 2.
         int largest = 0;
         for (int b = 1; b < branches; b++)
            if (instances[b].Count > instances[largest].Count)
               largest = b;
         // They are appended after that branch's own instances, so its list is no longer in
         // ascending index order.
         instances[largest].AddRange( missing );
         return Array.ConvertAll( instances, dataTable.Select );
      }
   }
}
