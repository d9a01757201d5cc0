using System;
using System.Collections.Generic;

namespace Brivodex.InTrees.Implements {
   public class Gini : INodeTestSelector, IBrivodex {
      /// <summary>
      /// Method finds the best node test in the "nodeTests" list parameter, and returns it.
      /// </summary>
      /// <param name="nodeTests">A list of tests among which the best one is determined.</param>
      /// <param name="dataTable">A portion of the dataTable instance (training dataset) that is used in the current node.</param>
      /// <param name="shouldTerminate">Thread safe object.</param>
      /// <returns>Returns the best node test - for which the value of the test rate is the highest.</returns>
      public INodeTest SelectTest( List< INodeTest > nodeTests, IDataTable dataTable, ref bool shouldTerminate ) {
         INodeTest maxTest = null;
         // Starting at negative infinity makes any rated test win over none; ties keep the earlier
         // test.
         double maxTestRate = double.NegativeInfinity;
         foreach (INodeTest nodeTest in nodeTests) {
            if (shouldTerminate)
               break;
            //chose max test e.g. "tree with the highest rate for example"
            double testRate = this.RateTest( nodeTest, dataTable, ref shouldTerminate );
            nodeTest.TestRate = testRate;
            if (testRate > maxTestRate) {
               maxTestRate = testRate;
               maxTest = nodeTest;
            }
         }

         // Sort node tests by test rate.
         nodeTests.Sort( new NodeTestComparer() );

         return maxTest;
      }

      /// <summary>
      /// Calcualtes the gain(e.g. test rate) for a given node test
      /// </summary>
      /// <param name="nodeTest">The node test for which the test rate is calculated.</param>
      /// <param name="dataTable">Split dataTable by some node test (parent node). This method calcualtes
      /// the best rate for all possible split regions.</param>
      /// <param name="shouldTerminate">Thread safe object.</param>
      /// <returns>Returns the test rate (gain) - a value obtained from the difference between the Info of the
      /// node(parent node) and the Info of the split nodes (child nodes).</returns>
      public double RateTest( INodeTest nodeTest, IDataTable dataTable, ref bool shouldTerminate ) {
         // A null test rates negative infinity and is never chosen over a rated one.
         double testRate = double.NegativeInfinity;
         if (nodeTest != null) {
            double startInfo = CalculateGini( dataTable );

            IDataTable[] dataTableArray = nodeTest.SplitData( dataTable, ref shouldTerminate );
            double childInfoGini = 0;
            foreach (IDataTable splitDataTable in dataTableArray) {  //child info for NO
               // Each child is weighted by its share of the parent; children of 6 and 4 out of 10
               // get 0.6 and 0.4.
               double weightOfNode = (double)splitDataTable.InstanceCount / (double)dataTable.InstanceCount;
               // Gini value of each sub-region
               double tmpInfo = CalculateGini( splitDataTable );

               childInfoGini += weightOfNode * tmpInfo;
            }

            // "parent info" - "child info" as the test rate
            testRate = startInfo - childInfoGini;

            nodeTest.TestRate = testRate;
         }

         return testRate;
      }

      /// <summary>
      /// Calculates the Gini-value for a sub-region with instances with nrOfClasses classes.
      /// </summary>
      /// <param name="dataTable">The sub-region whose target counts are used.</param>
      /// <returns>Returns the Gini-value of the sub-region.</returns>
      public static double CalculateGini(IDataTable dataTable) {
         double dataTableGini = 0;
         // An empty table has Gini 0, so empty children add nothing to the weighted sum.
         if ( dataTable.InstanceCount > 0 ) {
             IOneFeatureData targets = ((ITargets)dataTable).Targets;
             int[] counts = targets.FeatureStatistics.counts;
             int nrOfAllInstances = targets.InstanceCount;
             dataTableGini = 0;
             foreach (int numberOfInstancesWithOneClass in counts) {
                // Gini is one minus the sum of squared class shares; counts 3 and 1 give 1 -
                // (0.5625 + 0.0625) = 0.375.
                dataTableGini += Math.Pow((double)numberOfInstancesWithOneClass / (double)nrOfAllInstances, 2);
             }
             dataTableGini = 1 - dataTableGini;
         }

         return dataTableGini;
      }
   }
}
