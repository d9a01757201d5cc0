/*
 * Creates and runs machines as capsules, each wrapping either a machine instance built from its
 * configuration's type or, for a scheme, slots filled from its subconfigurations. Inputs and
 * outputs are resolved on request through the configuration's bindings, walking parent links, and
 * inputs are checked against their declared types. LocalTaskMgr runs a capsule on the calling
 * thread and stores any exception on it instead of throwing. Project.Create and
 * Submachines.WaitAll then rethrow that stored failure. Project keeps a registry from machine name
 * to type, filled from MachineAttribute on assembly types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Brivodex {
   /// <summary>One created machine: resolves its inputs, holds its submachines, hands out its outputs.</summary>
   public class Capsule : IMachineBase {
      ConfigBase confBase;
      Project project;
      Capsule parent;
      Submachines submachines;
      IMachine machine;
      internal Exception failure;

      internal Capsule( ConfigBase confBase, Project project, Capsule parent ) {
         this.confBase = confBase;
         this.project = project;
         this.parent = parent;
         submachines = new Submachines( this );
         if (confBase.MachineType != null) {
            // Activator needs a public parameterless constructor; the machine then gets this
            // capsule as its base, through which it reads its configuration and inputs.
            machine = ( IMachine )Activator.CreateInstance( confBase.MachineType );
            machine.SetMachineBase( this );
         }
      }

      public ConfigBase ConfBase {
         get {
            return confBase;
         }
      }

      public Project Project {
         get {
            return project;
         }
      }

      public Submachines Submachines {
         get {
            return submachines;
         }
      }

      /// <summary>The machine, null for a scheme.</summary>
      public IMachine Machine {
         get {
            return machine;
         }
      }

      internal Capsule Parent {
         get {
            return parent;
         }
      }

      public object GetInput( string name ) {
         object value = confBase.Inputs.Resolve( name, this );
         Type[] types;
         // The value must be an instance of every declared type; for example, DT's "Train dataset"
         // must be both IDataTable and ITargets. A null value fails the check whenever types are
         // declared.
         if (confBase.inputTypes.TryGetValue( name, out types ))
            foreach (Type type in types)
               if (!type.IsInstanceOfType( value ))
                  throw new InvalidCastException( "Input '" + name + "' is not " + type.Name );
         return value;
      }

      public object GetOutput( string name ) {
         // An output binding on the configuration takes priority over a declared output property.
         // An undeclared name makes the outputProperties lookup throw KeyNotFoundException.
         if (confBase.Outputs.all.ContainsKey( name ))
            return confBase.Outputs.Resolve( name, this );
         string property = confBase.outputProperties[name];
         // Reflection reads the property at call time, so the result is whatever the machine holds
         // now, for example null before Run.
         return property == null ? machine : machine.GetType().GetProperty( property ).GetValue( machine );
      }

      internal void Run( ref bool shouldTerminate ) {
         if (machine != null) {
            machine.Run( ref shouldTerminate );
            return;
         }
         IList<int> slots = confBase.Subconfigurations.Keys;
         // Keys come sorted ascending, so the slot count is the highest key plus one; keys 0 and 2
         // give 3 slots, with slot 1 left null.
         submachines.Count = slots.Count == 0 ? 0 : slots[slots.Count - 1] + 1;
         // With LocalTaskMgr each submachine runs to completion inside Create, in key order. A
         // later subconfiguration can therefore resolve outputs of earlier siblings.
         foreach (KeyValuePair<int, ConfigBase> sub in confBase.Subconfigurations)
            submachines.Create( sub.Key, sub.Value );
         // Failures are rethrown in slot order, so the first failing slot wins.
         submachines.WaitAll();
      }
   }

   /// <summary>The slots of a capsule's submachines.</summary>
   public class Submachines {
      Capsule owner;
      List<Capsule> slots = new List<Capsule>();

      internal Submachines( Capsule owner ) {
         this.owner = owner;
      }

      public int Count {
         get {
            return slots.Count;
         }
         set {
            // The setter first grows the list with nulls, then removes anything past the new
            // count; after growing, RemoveRange removes nothing.
            while (slots.Count < value)
               slots.Add( null );
            slots.RemoveRange( value, slots.Count - value );
         }
      }

      public Capsule this[int index] {
         get {
            return slots[index];
         }
      }

      public void Create( int slot, ConfigBase cfg ) {
         // The owner becomes the parent, which is what level-based bindings walk up through. The
         // slot must already exist through Count.
         slots[slot] = new Capsule( cfg, owner.Project, owner );
         owner.Project.TaskMgr.Run( slots[slot] );
      }

      /// <summary>Returns when all have run; rethrows the first failure.</summary>
      public void WaitAll() {
         foreach (Capsule capsule in slots)
            if (capsule != null && capsule.failure != null)
               throw capsule.failure;
      }

      public void RemoveAll() {
         slots.Clear();
      }
   }

   /// <summary>Runs each machine on the calling thread, one at a time, keeping its failure.</summary>
   public class LocalTaskMgr : IBrivodex {
      public void Run( Capsule capsule ) {
         bool shouldTerminate = false;
         try {
            capsule.Run( ref shouldTerminate );
         } catch (Exception e) {
            // The exception is kept rather than rethrown, so callers must check failure
            // themselves.
            capsule.failure = e;
         }
      }
   }

   /// <summary>Registers machines by name and creates top-level capsules.</summary>
   public class Project : IBrivodex {
      LocalTaskMgr taskMgr;
      Dictionary<string, Type> machines = new Dictionary<string, Type>();
      List<Capsule> capsules = new List<Capsule>();

      public Project( LocalTaskMgr taskMgr ) {
         this.taskMgr = taskMgr;
         // The library's own assembly is registered up front, so "DT" and "GM data loader" resolve
         // without calling LoadAssembly.
         Register( typeof( Project ).Assembly );
      }

      internal LocalTaskMgr TaskMgr {
         get {
            return taskMgr;
         }
      }

      public void LoadAssembly( string name ) {
         Register( Assembly.Load( name ) );
      }

      void Register( Assembly assembly ) {
         // A later type registered under the same name replaces the earlier one.
         foreach (Type type in assembly.GetTypes())
            foreach (MachineAttribute attribute in type.GetCustomAttributes( typeof( MachineAttribute ), false ))
               machines[attribute.Name] = type;
      }

      /// <summary>A new configuration, with new settings, of the machine registered under that name.</summary>
      public ConfigBase GetConfiguration( string name ) {
         Type type;
         if (!machines.TryGetValue( name, out type ))
            throw new KeyNotFoundException( "No machine '" + name + "'" );
         MachineAttribute attribute = ( MachineAttribute )type.GetCustomAttributes( typeof( MachineAttribute ), false )[0];
         // Each call yields a fresh settings object, and ConfigBase runs its Configure to record
         // declarations.
         return new ConfigBase( type, ( IConfiguration )Activator.CreateInstance( attribute.ConfigType ) );
      }

      /// <summary>Creates and runs a top-level capsule; its failure is rethrown.</summary>
      public Capsule Create( ConfigBase cfg ) {
         Capsule capsule = new Capsule( cfg, this, null );
         capsules.Add( capsule );
         taskMgr.Run( capsule );
         if (capsule.failure != null)
            throw capsule.failure;
         return capsule;
      }

      public void Close() {
         capsules.Clear();
      }
   }
}
