/*
 * Splits a dataset into train/test pairs for cross-validation. Run reads the "Dataset" input and
 * shuffles a permutation of its instance indices once. Every later TrainingDataset or TestDataset
 * call cuts that same permutation, so the pairs stay consistent until Run is called again. Test
 * fold i and its training set are complements.
 */
using System;
using System.Collections.Generic;

namespace Brivodex {
   #region Config

   public class TTDistributionBoardConfig : IConfiguration, ICloneable {
      int count = 10;

      /// <summary>The number of folds, and of train/test pairs.</summary>
      public int Count {
         get {
            return count;
         }
         set {
            count = value;
         }
      }

      public void Configure( ConfigBuilder confBuilder ) {
         confBuilder.DeclareInput( "Dataset", new Type[] { typeof( IDataTable ) } );
         confBuilder.DeclareOutput( "Distribution Board", null, typeof( IDistributionBoard ) );
      }

      public object Clone() {
         TTDistributionBoardConfig cfg = new TTDistributionBoardConfig();
         cfg.Count = Count;
         return cfg;
      }
   }
   #endregion
   #region Machine

   /// <summary>Shuffles the instances and cuts them into Count folds; pair i tests on fold i.</summary>
   [MachineAttribute( "TrainTest Distribution Board", typeof( TTDistributionBoardConfig ) )]
   public class TTDistributionBoard : IMachine, IDistributionBoard, IOutput, IBrivodex {
      IMachineBase machineBase;
      IDataTable dataset;
      int[] order;

      public void SetMachineBase( IMachineBase mb ) {
         machineBase = mb;
      }

      /// <summary>
      /// Read from the configuration on every call, not fixed at Run.
      /// </summary>
      public int Count {
         get {
            return ( ( TTDistributionBoardConfig )machineBase.ConfBase.Configuration ).Count;
         }
      }

      /// <summary>
      /// Must run before TrainingDataset or TestDataset, which read dataset and order set here.
      /// </summary>
      public void Run( ref bool shouldTerminate ) {
         dataset = ( IDataTable )machineBase.GetInput( "Dataset" );
         order = new int[dataset.InstanceCount];
         for (int i = 0; i < order.Length; i++)
            order[i] = i;
         Random.Shared.Shuffle( order );
      }

      public IDataTable TrainingDataset( int i ) {
         return Fold( i, false );
      }

      public IDataTable TestDataset( int i ) {
         return Fold( i, true );
      }

      /// <summary>
      /// Shuffled position k goes to fold k*Count/length, so fold sizes differ by at most one. With
      /// 10 instances and Count 3, positions 0–3, 4–6 and 7–9 form folds 0, 1 and 2.
      /// </summary>
      IDataTable Fold( int i, bool inside ) {
         List<int> instances = new List<int>();
         for (int k = 0; k < order.Length; k++)
            if (( k * Count / order.Length == i ) == inside)
               instances.Add( order[k] );
         return dataset.Select( instances );
      }
   }
   #endregion
}
