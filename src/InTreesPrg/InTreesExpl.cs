/*
 * Builds decision-tree learners from named project configurations, sets their split generators,
 * split quality measures, stopping rules and pruning, and hands them to CITools.CVTest for
 * cross-validation on a dataset read from disk. Both test methods follow the same order: load the
 * data through the "GM data loader" configuration, create the dataset capsule, adjust a tree
 * configuration, then call CVTest. The data folder comes from a user-level environment variable,
 * read once when the class is first used.
 */
using System;
using System.Collections.Generic;
using Brivodex;
using Brivodex.Query;
using Brivodex.InTrees;
using Brivodex.InTrees.Implements;

namespace InTreesPrg
{
    public class InTreesExpl
    {
      /// <summary>
      /// The file name is appended with no separator, so the variable's value must end with one. If
      /// the variable is unset the value is null, and concatenation then yields the bare file name,
      /// which is resolved against the working directory.
      /// </summary>
      protected static string dataPath = Environment.GetEnvironmentVariable("CI_DATA",EnvironmentVariableTarget.User);

      /// <summary>
      /// Prints the title and a colon, then the text on the next line, then a blank line.
      /// </summary>
      private static void W(string title,string seriesSTR) { Console.WriteLine("{0}:\n{1}\n",title,seriesSTR); }

      /// <summary>
      /// Prints every series held in s under the title, through the string overload.
      /// </summary>
      private static void W(string title, Series s)
      {
        W(title, s.ToStringAllSeries());
      }

      /// <summary>
      /// Fills eight slots of intreeConfigList with differently set-up learners for the iris data,
      /// then cross-validates one of them.
      /// </summary>
      public static void MultiTreeTest_CV(Project project)
      {
        ConfigBase dataLoaderConfig = project.GetConfiguration("GM data loader");
        DataLoaderConfig loaderConfig = (DataLoaderConfig) (dataLoaderConfig.Configuration);
        loaderConfig.InputFileName = dataPath + "iris.dat";

        Capsule dataset = project.Create(dataLoaderConfig);

        // Builds a repeater configuration around the loaded dataset under the input name "Dataset"
        // and sets its count to ten.
        ConfigBase repeater_cvConfig = CITools.Repeater_CVConfig(project, dataset, 
                                                      "Dataset");
        ((RepeaterConfig) repeater_cvConfig.Configuration).Count = 10;

        ConfigBase[] intreeConfigList = new ConfigBase[8];
        InTreeConfig[] intreeConfig = new InTreeConfig[8];

        // i is the slot being filled. Each block fetches an "INTREE" configuration, sets its
        // generator, selector, stopping rule, target selector and pruning mode, and binds its
        // input. The ++i before the next block moves on to the next slot.
        int i = 0;
// Selector = BinaryTest oraz NodeSelector = Gini (hipoteza 1)
        intreeConfigList[i] = project.GetConfiguration("INTREE");
        intreeConfig[i] = (InTreeConfig)intreeConfigList[i].Configuration;
        intreeConfig[i].Pruning = new Pruning2();
        intreeConfig[i].NodeTestGenerator = new BinaryTestGenerator();
        intreeConfig[i].NodeTestSelector = new Gini();
        intreeConfig[i].StoppingCriterium = new NaturalStoppingCriterium();
        intreeConfig[i].TargetSelector = new TargetSelector();
        intreeConfig[i].PruningMode = InTreeConfig.PRUNING_AUTO;
        // Binds the learner's "Training dataset" input to the parent input named "Dataset", the
        // same name later passed to CVTest.
        intreeConfigList[i].Inputs.BindParentInput("Dataset", "Training dataset");


        ++i;
// Selector = MultiSplit oraz NodeSelector = Gain (hipoteza 2)
        intreeConfigList[i] = project.GetConfiguration("INTREE");
        intreeConfig[i] = (InTreeConfig)intreeConfigList[i].Configuration;
        intreeConfig[i].Pruning = new Pruning2();
        intreeConfig[i].NodeTestGenerator = new MultiSplitTestGenerator();
        intreeConfig[i].NodeTestSelector = new InfoGainNTS(true);
        intreeConfig[i].StoppingCriterium = new NaturalStoppingCriterium();
        intreeConfig[i].TargetSelector = new TargetSelector();
        intreeConfig[i].PruningMode = InTreeConfig.PRUNING_AUTO;
        intreeConfigList[i].Inputs.BindParentInput("Dataset", "Training dataset");

        ++i;
// Selector = BinaryTest oraz NodeSelector = Gain (hipoteza 3)
        intreeConfigList[i] = project.GetConfiguration("INTREE");
        intreeConfig[i] = (InTreeConfig)intreeConfigList[i].Configuration;
        intreeConfig[i].Pruning = new Pruning2();
        intreeConfig[i].NodeTestGenerator = new BinaryTestGenerator();
        intreeConfig[i].NodeTestSelector = new InfoGainNTS(true);
        intreeConfig[i].StoppingCriterium = new NaturalStoppingCriterium();
        intreeConfig[i].TargetSelector = new TargetSelector();
        intreeConfig[i].PruningMode = InTreeConfig.PRUNING_AUTO;
        intreeConfigList[i].Inputs.BindParentInput("Dataset", "Training dataset");

        ++i;
// Selector = MultiSplit oraz NodeSelector = Gini (hipoteza 4)
        intreeConfigList[i] = project.GetConfiguration("INTREE");
        intreeConfig[i] = (InTreeConfig)intreeConfigList[i].Configuration;
        intreeConfig[i].Pruning = new Pruning2();
        intreeConfig[i].NodeTestGenerator = new MultiSplitTestGenerator();
        intreeConfig[i].NodeTestSelector = new Gini();
        intreeConfig[i].StoppingCriterium = new NaturalStoppingCriterium();
        intreeConfig[i].TargetSelector = new TargetSelector();
        intreeConfig[i].PruningMode = InTreeConfig.PRUNING_AUTO;
        intreeConfigList[i].Inputs.BindParentInput("Dataset", "Training dataset");

        ++i;
// Selector = MultiSplit oraz NodeSelector = Gain i StoppingCriterion = node purity (hipoteza 5)
        intreeConfigList[i] = project.GetConfiguration("INTREE");
        // access to tree configuration
        intreeConfig[i] = (InTreeConfig)intreeConfigList[i].Configuration;
        intreeConfig[i].Pruning = new Pruning2();
        intreeConfig[i].NodeTestGenerator = new MultiSplitTestGenerator();
        intreeConfig[i].NodeTestSelector = new InfoGainNTS(true);
        // Node purity with threshold 0.8 takes the place of the natural stopping rule. Pruning
        // mode is none here, unlike the first four slots, which use automatic pruning.
        intreeConfig[i].StoppingCriterium = new NodePuritySC(0.8);
        intreeConfig[i].TargetSelector = new TargetSelector();
        intreeConfig[i].PruningMode = InTreeConfig.PRUNING_NONE;
        intreeConfigList[i].Inputs.BindParentInput("Dataset", "Training dataset");


        ++i;
// Selector = BinaryTest oraz NodeSelector = Gini i StoppingCriterion = min node size i purity (hipoteza 6)
        intreeConfigList[i] = project.GetConfiguration("INTREE");
        intreeConfig[i] = (InTreeConfig)intreeConfigList[i].Configuration;
        intreeConfig[i].Pruning = new Pruning2();
        intreeConfig[i].NodeTestGenerator = new BinaryTestGenerator();
        intreeConfig[i].NodeTestSelector = new Gini();
        List<IStoppingCriterion> criteriaList = new List<IStoppingCriterion>();
        criteriaList.Add(new MinNodeSizeSC(6));
        criteriaList.Add(new NodePuritySC(0.7));
        // Minimum node size 6 and purity 0.7 are joined by CommitteeSC with its AND operator.
        // Pruning mode is again none.
        intreeConfig[i].StoppingCriterium = new CommitteeSC(criteriaList, CommitteeSC.OP_AND);
        intreeConfig[i].TargetSelector = new TargetSelector();
        intreeConfig[i].PruningMode = InTreeConfig.PRUNING_NONE;
        intreeConfigList[i].Inputs.BindParentInput("Dataset", "Training dataset");

        ++i;
// Original META TREE2
        intreeConfigList[i] = project.GetConfiguration("META TREE2");
        intreeConfigList[i].Inputs.BindParentInput("Dataset", "Training dataset");

        ++i;
// Validated SSV decision tree
        intreeConfigList[i] = project.GetConfiguration("Validated SSV decision tree");
        intreeConfigList[i].Inputs.BindParentInput("Dataset", "Training dataset");

        // Only slot 5 is passed to the cross-validation test: the Gini binary-split tree with the
        // combined size-and-purity stopping rule.
        CITools.CVTest(intreeConfigList[5], project, dataset, 
                                       "Dataset", 1, 10, 10);
      }
      /// <summary>
      /// Cross-validates a single multi-split, information-gain tree on the mushroom data with
      /// automatic pruning.
      /// </summary>
      public static void TreeTest_CV(Project project) {
        ConfigBase dataLoaderConfig = project.GetConfiguration("GM data loader");
        DataLoaderConfig loaderConfig = (DataLoaderConfig) (dataLoaderConfig.Configuration);
        loaderConfig.InputFileName = dataPath + 
                                              "mushroom.dat";

        Capsule dataset = project.Create(dataLoaderConfig);

        ConfigBase treeConfig = project.GetConfiguration("INTREE");

// access to tree configuration
        InTreeConfig treeConf = (InTreeConfig) treeConfig.Configuration;

        treeConf.NodeTestGenerator = new MultiSplitTestGenerator();
        treeConf.NodeTestSelector = new InfoGainNTS(true);
        treeConf.StoppingCriterium = new NaturalStoppingCriterium();
        treeConf.TargetSelector = new TargetSelector();

        treeConf.Pruning = new Pruning2();
        treeConf.PruningMode = InTreeConfig.PRUNING_AUTO;

        // A Pruning2Config with NodeCount 4 is attached to the tree configuration; no other place
        // in the file sets a pruning configuration.
        Pruning2Config prun2Config = new Pruning2Config();
        prun2Config.NodeCount = 4;
        treeConf.PruningConfig = prun2Config;

        CITools.CVTest(treeConfig, project, dataset, "Dataset", 
                                       10, 10, 10);
      }
    } // InTreesExpl
}
