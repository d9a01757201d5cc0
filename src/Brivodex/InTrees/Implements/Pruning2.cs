/*
 * Picks the tree size by validation. BuildPruningTable prunes a tree step by step while scoring it
 * on a test table, then restores the tree. SelectOptimalConfiguration averages these scores over
 * several tables to choose a count. Prune then cuts a tree down to that count for good. Each step
 * goes through PruneStep, which recounts the training classes at every node before it chooses.
 */
using System;
using System.Collections.Generic;

namespace Brivodex.InTrees.Implements {
   /// <summary>The number of leaves to keep.</summary>
   public class Pruning2Config : IPruningConfiguration, IBrivodex {
      int nodeCount;

      public int NodeCount {
         get {
            return nodeCount;
         }
         set {
            nodeCount = value;
         }
      }
   }

   /// <summary>The test accuracy of a tree at each leaf count it was pruned to.</summary>
   public class Pruning2Table : IPruningTable, IBrivodex {
      /// <summary>
      /// Keyed by the value of CountNodes(true) after each step, so the keys ascend.
      /// </summary>
      SortedList<int, double> accuracies = new SortedList<int, double>();

      public SortedList<int, double> Accuracies {
         get {
            return accuracies;
         }
      }
   }

   /// <summary>
   /// Prunes step by step: each step makes a leaf of the inner node, all of whose children are
   /// leaves, that adds the fewest training errors.
   /// </summary>
   public class Pruning2 : IPruning, IBrivodex {
      public IPruningTable BuildPruningTable( DecisionTree decisionTree, IDataTable train, IDataTable test, ref bool shouldTerminate ) {
         Pruning2Table table = new Pruning2Table();
         List<DTNode> pruned = new List<DTNode>();
         IVectorEnumerator targets = ( ( ITargets )test ).Targets.FeatureEnumerator();
         // One GoToInstance(0) is enough here, since the code reads the target of instance i as
         // targets.Vector[i].
         targets.GoToInstance( 0 );
         IVectorEnumerator instances = test.InstanceEnumerator();
         do {
            int correct = 0;
            for (int i = 0; i < test.InstanceCount; i++) {
               instances.GoToInstance( i );
               DTNode node = decisionTree.TreeWalking( instances.Vector, instances.Missing );
               // An instance whose walk ends at an inner node is scored with the root's target.
               if (( node.IsLeaf ? node.Target : decisionTree.Root.Data.Target ) == targets.Vector[i])
                  correct++;
            }
            // The first pass runs before any pruning, so the full tree always has an entry.
            table.Accuracies[decisionTree.CountNodes( true )] = ( double )correct / test.InstanceCount;
         } while (!shouldTerminate && PruneStep( decisionTree, train, pruned ));
         // Undoes every step, so the tree leaves this method with the shape it came in.
         foreach (DTNode node in pruned)
            node.IsLeaf = false;
         return table;
      }

      /// <summary>
      /// The leaf count with the best mean accuracy over the tables, each counting its entry with
      /// the most leaves not above it; the smaller count on ties.
      /// </summary>
      public IPruningConfiguration SelectOptimalConfiguration( List<IPruningTable> pruningTables, ref bool shouldTerminate ) {
         SortedSet<int> leafCounts = new SortedSet<int>();
         foreach (Pruning2Table table in pruningTables)
            leafCounts.UnionWith( table.Accuracies.Keys );
         Pruning2Config best = new Pruning2Config();
         double bestAccuracy = double.NegativeInfinity;
         foreach (int leafCount in leafCounts) {
            double sum = 0;
            foreach (Pruning2Table table in pruningTables) {
               // Falls back to the smallest count when the table has none at or below leafCount.
               int entry = table.Accuracies.Keys[0];
               // The keys ascend, so the last key not above leafCount wins. For example, tables
               // {1: 0.6, 3: 0.9} and {1: 0.5, 5: 0.8} give means 0.55 at 1, 0.7 at 3 and 0.85 at
               // 5, so 5 is chosen.
               foreach (int key in table.Accuracies.Keys)
                  if (key <= leafCount)
                     entry = key;
               sum += table.Accuracies[entry];
            }
            // With no tables the outer loop never runs and NodeCount stays 0.
            if (sum / pruningTables.Count > bestAccuracy) {
               bestAccuracy = sum / pruningTables.Count;
               best.NodeCount = leafCount;
            }
         }
         return best;
      }

      public void Prune( DecisionTree decisionTree, IDataTable train, IPruningConfiguration pruningConfiguration, ref bool shouldTerminate ) {
         int nodeCount = ( ( Pruning2Config )pruningConfiguration ).NodeCount;
         // Each step gets a fresh list that is then dropped, so these leaves stay. The loop also
         // ends when no node can be pruned.
         while (!shouldTerminate && decisionTree.CountNodes( true ) > nodeCount
                && PruneStep( decisionTree, train, new List<DTNode>() )) {
         }
      }

      /// <summary>Makes one node a leaf and adds it to pruned; false when the root is a leaf.</summary>
      bool PruneStep( DecisionTree decisionTree, IDataTable train, List<DTNode> pruned ) {
         Dictionary<DTNode, int[]> counts = new Dictionary<DTNode, int[]>();
         int nrClasses = ( ( ITargets )train ).Targets.FeatureInfo.NrValues;
         IVectorEnumerator targets = ( ( ITargets )train ).Targets.FeatureEnumerator();
         targets.GoToInstance( 0 );
         IVectorEnumerator instances = train.InstanceEnumerator();
         // Walks each training instance from the root and counts its class at every node it
         // passes, so an inner node holds the classes it would see as a leaf.
         for (int i = 0; i < train.InstanceCount; i++) {
            instances.GoToInstance( i );
            TreeNode<DTNode> node = decisionTree.Root;
            while (true) {
               if (!counts.ContainsKey( node.Data ))
                  counts[node.Data] = new int[nrClasses];
               counts[node.Data][( int )targets.Vector[i]]++;
               // The walk ends at a leaf, or where Branch gives -1 for a missing value. The
               // instance is counted there and not below.
               int branch = node.Data.IsLeaf ? -1 : node.Data.NodeTest.Branch( instances.Vector, instances.Missing );
               if (branch < 0)
                  break;
               node = node.Children[branch];
            }
         }

         DTNode best = null;
         int bestAdded = int.MaxValue;
         Stack<TreeNode<DTNode>> nodes = new Stack<TreeNode<DTNode>>();
         nodes.Push( decisionTree.Root );
         while (nodes.Count > 0) {
            TreeNode<DTNode> node = nodes.Pop();
            // Leaves are not expanded, so nodes under a node already made a leaf are never
            // candidates.
            if (node.Data.IsLeaf)
               continue;
            // The errors gained by making this node a leaf: its own errors less those of its
            // children.
            int added = Errors( counts, node.Data );
            bool childrenLeaves = true;
            foreach (TreeNode<DTNode> child in node.Children) {
               childrenLeaves &= child.Data.IsLeaf;
               added -= Errors( counts, child.Data );
               nodes.Push( child );
            }
            if (childrenLeaves && added < bestAdded) {
               bestAdded = added;
               best = node.Data;
            }
         }
         if (best == null)
            return false;
         best.IsLeaf = true;
         pruned.Add( best );
         return true;
      }

      /// <summary>The training instances at the node that are not of its target.</summary>
      static int Errors( Dictionary<DTNode, int[]> counts, DTNode node ) {
         int[] nodeCounts;
         if (!counts.TryGetValue( node, out nodeCounts ))
            return 0;
         int total = 0;
         foreach (int count in nodeCounts)
            total += count;
         // For example, counts [4, 1, 2] with target 0 give 7 - 4 = 3 errors.
         return total - nodeCounts[node.Target];
      }
   }
}
