/*
 * Runs one piece of work over many train/test splits. Each repetition creates the scheme 0
 * machine, waits for it and reads its distribution board. It then creates one TrainTestPair and
 * one clone of scheme 1 per pair, binding the clone's datasets to that pair's outputs. All
 * submachines share one growing slot list.
 */
using System;
using System.Collections.Generic;

namespace Brivodex {
   #region Config

   /// <summary>
   /// Scheme 0 holds a distribution board, scheme 1 the work done on each of its train/test pairs.
   /// </summary>
   public class RepeaterConfig : IConfiguration, ICloneable {
      int count = 1;
      int coexistingMachines = 1;

      public int Count {
         get {
            return count;
         }
         set {
            count = value;
         }
      }

      /// <summary>Kept as set; the local task manager runs one machine at a time.</summary>
      public int CoexistingMachines {
         get {
            return coexistingMachines;
         }
         set {
            coexistingMachines = value;
         }
      }

      public void Configure( ConfigBuilder confBuilder ) {
         confBuilder.DeclareScheme( 0 );
         confBuilder.DeclareScheme( 1 );
      }

      /// <summary>
      /// Binds each input of the repeater that its subconfigurations read to its parent's input of
      /// the same name, unless it is bound already.
      /// </summary>
      public void SynchronizeIO( ConfigBase repeaterConfig ) {
         foreach (ConfigBase scheme in repeaterConfig.Subconfigurations.Values) {
            Synchronize( repeaterConfig, scheme, 1 );
            foreach (ConfigBase sub in scheme.Subconfigurations.Values)
               Synchronize( repeaterConfig, sub, 2 );
         }
      }

      void Synchronize( ConfigBase repeaterConfig, ConfigBase cfg, int level ) {
         // Keeps only bindings whose Level equals the level passed in, with a negative Index and
         // no Capsule. The ContainsKey test binds a name that several subconfigurations read only
         // once.
         foreach (Binding binding in cfg.Inputs.all.Values)
            if (binding.Level == level && binding.Index < 0 && binding.Capsule == null
               && !repeaterConfig.Inputs.all.ContainsKey( binding.Name ))
               repeaterConfig.Inputs.BindParentInput( binding.Name, binding.Name );
      }

      public object Clone() {
         RepeaterConfig cfg = new RepeaterConfig();
         cfg.Count = Count;
         cfg.CoexistingMachines = CoexistingMachines;
         return cfg;
      }
   }
   #endregion
   #region Machine

   /// <summary>
   /// Repetition i fills slots from b = (2n+1)*i: b the board, b+1+2j pair j, b+2+2j the work on it.
   /// </summary>
   [MachineAttribute( "Repeater", typeof( RepeaterConfig ) )]
   public class Repeater : IMachine, IBrivodex {
      IMachineBase machineBase;

      public void SetMachineBase( IMachineBase mb ) {
         machineBase = mb;
      }

      public void Run( ref bool shouldTerminate ) {
         ConfigBase confBase = machineBase.ConfBase;
         Submachines submachines = machineBase.Submachines;
         for (int i = 0; i < ( ( RepeaterConfig )confBase.Configuration ).Count && !shouldTerminate; i++) {
            // b is the slot count so far, so each repetition starts after all earlier ones. For
            // example, with 3 pairs, repetition 0 puts the board in slot 0, the pairs in 1, 3, 5
            // and the work in 2, 4, 6, and repetition 1 starts at 7.
            int b = submachines.Count;
            submachines.Count = b + 1;
            submachines.Create( b, confBase.Subconfigurations[0].Clone() );
            // The board's output is read next, so the board must finish first. This wait also
            // covers the work of earlier repetitions.
            submachines.WaitAll();
            IDistributionBoard board = ( IDistributionBoard )submachines[b].GetOutput( "Distribution Board" );
            // Count grows to hold the pair slot and the work slot of every fold.
            submachines.Count = b + 1 + 2 * board.Count;
            for (int j = 0; j < board.Count; j++) {
               int pair = b + 1 + 2 * j;
               submachines.Create( pair, new ConfigBase( typeof( TrainTestPair ),
                  new TrainTestPairConfig( board.TrainingDataset( j ), board.TestDataset( j ) ) ) );
               ConfigBase work = confBase.Subconfigurations[1].Clone();
               // Binds to the sibling at slot pair, which is always the slot just before the
               // work's own slot.
               work.Inputs.BindSiblingConfig( "Training dataset", pair, "Training dataset" );
               work.Inputs.BindSiblingConfig( "Test dataset", pair, "Test dataset" );
               submachines.Create( pair + 1, work );
            }
         }
         // The work of the last repetition is awaited only here; earlier work is awaited by the
         // next repetition's WaitAll.
         submachines.WaitAll();
      }
   }

   /// <summary>Holds one train/test pair.</summary>
   public class TrainTestPairConfig : IConfiguration, ICloneable {
      IDataTable training;
      IDataTable test;

      public TrainTestPairConfig( IDataTable training, IDataTable test ) {
         this.training = training;
         this.test = test;
      }

      public IDataTable Training {
         get {
            return training;
         }
      }

      public IDataTable Test {
         get {
            return test;
         }
      }

      public void Configure( ConfigBuilder confBuilder ) {
         // The second argument names the TrainTestPair property that holds each table.
         confBuilder.DeclareOutput( "Training dataset", "Training", typeof( IDataTable ) );
         confBuilder.DeclareOutput( "Test dataset", "Test", typeof( IDataTable ) );
      }

      public object Clone() {
         // The clone refers to the same two tables.
         return new TrainTestPairConfig( training, test );
      }
   }

   /// <summary>Hands out the pair its configuration holds; the Repeater makes it, unregistered.</summary>
   public class TrainTestPair : IMachine, IBrivodex {
      IMachineBase machineBase;

      public void SetMachineBase( IMachineBase mb ) {
         machineBase = mb;
      }

      public IDataTable Training {
         get {
            // Read from the configuration on each call, so both properties need the machine base
            // set first.
            return ( ( TrainTestPairConfig )machineBase.ConfBase.Configuration ).Training;
         }
      }

      public IDataTable Test {
         get {
            return ( ( TrainTestPairConfig )machineBase.ConfBase.Configuration ).Test;
         }
      }

      /// <summary>
      /// There is nothing to compute, since the tables come from the configuration.
      /// </summary>
      public void Run( ref bool shouldTerminate ) {
      }
   }
   #endregion
}
