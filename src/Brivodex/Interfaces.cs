using System;
using System.Collections.Generic;

namespace Brivodex {
   /// <summary>Marks the classes of the library.</summary>
   public interface IBrivodex {
   }

   /// <summary>Marks a machine that is itself one of its outputs.</summary>
   public interface IOutput {
   }

   /// <summary>Settings of a machine; Configure declares its inputs, outputs and schemes.</summary>
   public interface IConfiguration {
      void Configure( ConfigBuilder confBuilder );
   }

   public interface IMachine {
      void SetMachineBase( IMachineBase mb );
      void Run( ref bool shouldTerminate );
   }

   /// <summary>What a machine sees of its capsule.</summary>
   public interface IMachineBase {
      ConfigBase ConfBase { get; }
      Project Project { get; }
      Submachines Submachines { get; }
      object GetInput( string name );
   }

   public interface IClassifier {
      IOneFeatureData Classify( IDataSet d );
      bool VerifyTestData( IDataSet d );
   }

   public interface IDataSet {
      int InstanceCount { get; }
      IVectorEnumerator InstanceEnumerator();
   }

   public interface IDataTable : IDataSet {
      List<IFeature> FeaturesInfo { get; }
      IDataTable Select( List<int> instances );
   }

   public interface ITargets {
      IOneFeatureData Targets { get; }
   }

   public interface IOneFeatureData : IDataSet {
      IFeature FeatureInfo { get; }
      FeatureStatistics FeatureStatistics { get; }
      IVectorEnumerator FeatureEnumerator();
      IOneFeatureDataBuilder CopyStructure( int count );
   }

   public interface IOneFeatureDataBuilder {
      void AddValue( float value );
      IDataSet Build();
   }

   /// <summary>A feature: NrValues nominal values, or 0 when it is continuous.</summary>
   public interface IFeature {
      int NrValues { get; }
      string Value( int index );
   }

   /// <summary>Buffers refilled by GoToInstance; a missing value is NaN.</summary>
   public interface IVectorEnumerator {
      float[] Vector { get; }
      bool[] Missing { get; }
      void GoToInstance( int index );
   }

   /// <summary>Train/test pairs cut from one dataset.</summary>
   public interface IDistributionBoard {
      int Count { get; }
      IDataTable TrainingDataset( int i );
      IDataTable TestDataset( int i );
   }

   /// <summary>How many instances hold each value of a nominal feature.</summary>
   public class FeatureStatistics {
      public int[] counts;
   }

   /// <summary>Names a machine and the type of its configuration.</summary>
   [AttributeUsage( AttributeTargets.Class )]
   public class MachineAttribute : Attribute {
      string name;
      Type configType;

      public MachineAttribute( string name, Type configType ) {
         this.name = name;
         this.configType = configType;
      }

      public string Name {
         get {
            return name;
         }
      }

      public Type ConfigType {
         get {
            return configType;
         }
      }
   }
}
