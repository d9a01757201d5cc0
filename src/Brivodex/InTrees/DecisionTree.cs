using System;
using System.Collections.Generic;

namespace Brivodex.InTrees {
   public class TreeNode<T> {
      T data;
      List<TreeNode<T>> children = new List<TreeNode<T>>();

      public TreeNode( T data ) {
         this.data = data;
      }

      public T Data {
         get {
            return data;
         }
      }

      public List<TreeNode<T>> Children {
         get {
            return children;
         }
      }
   }

   /// <summary>A node: its target, and its test unless it is a leaf.</summary>
   public class DTNode {
      int target;
      bool isLeaf = true;
      INodeTest nodeTest;

      public int Target {
         get {
            return target;
         }
         set {
            target = value;
         }
      }

      public bool IsLeaf {
         get {
            return isLeaf;
         }
         set {
            isLeaf = value;
         }
      }

      public INodeTest NodeTest {
         get {
            return nodeTest;
         }
         set {
            nodeTest = value;
         }
      }
   }

   /// <summary>A tree; a pruned node is a leaf that keeps its children.</summary>
   public class DecisionTree : IBrivodex {
      TreeNode<DTNode> root;

      public DecisionTree( TreeNode<DTNode> root ) {
         this.root = root;
      }

      public TreeNode<DTNode> Root {
         get {
            return root;
         }
      }

      /// <summary>Goes down to a leaf, or stops at the node whose tested value is missing.</summary>
      public DTNode TreeWalking( float[] vector, bool[] missing ) {
         TreeNode<DTNode> node = root;
         while (!node.Data.IsLeaf) {
            int branch = node.Data.NodeTest.Branch( vector, missing );
            if (branch < 0)
               break;
            node = node.Children[branch];
         }
         return node.Data;
      }

      /// <summary>Counts the nodes, or the leaves only; nodes under a leaf are not counted.</summary>
      public int CountNodes( bool leavesOnly ) {
         return CountNodes( root, leavesOnly );
      }

      static int CountNodes( TreeNode<DTNode> node, bool leavesOnly ) {
         if (node.Data.IsLeaf)
            return 1;
         int count = leavesOnly ? 0 : 1;
         foreach (TreeNode<DTNode> child in node.Children)
            count += CountNodes( child, leavesOnly );
         return count;
      }
   }
}
