using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SimpleSAT.Tests
{
    /// <summary>
    /// Runs the program's entry point on a DIMACS file, as a user would from the command line.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Calls Main with the given arguments and returns the printed lines.
        /// </summary>
        static string[] main(string[] args)
        {
            var output = new StringWriter();
            var oldOutput = Console.Out;
            Console.SetOut(output);
            try
            {
                typeof(CNFFormula).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(oldOutput);
            }
            return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Writes the text to a temporary file and runs the program on it.
        /// </summary>
        static string[] run(string cnf)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, cnf);
            try
            {
                return main(new[] { file });
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Checks that the output says SATISFIABLE with a model that makes every clause true.
        /// </summary>
        static void assertSatisfied(string[] lines, int[][] clauses)
        {
            Assert.Equal("SATISFIABLE", lines[0]);
            var model = lines[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            Assert.All(clauses, clause => Assert.Contains(clause, literal => model.Contains(literal)));
            Assert.StartsWith("Elapsed time: ", lines[2]);
        }

        [Fact]
        public void solvesSatisfiableAndUnsatisfiableFiles()
        {
            var lines = run("p cnf 3 4\n1 2 0\n-1 -2 0\n2 3 0\n-2 -3 0\n");
            assertSatisfied(lines, new[] { new[] { 1, 2 }, new[] { -1, -2 }, new[] { 2, 3 }, new[] { -2, -3 } });

            lines = run("p cnf 2 4\n1 2 0\n1 -2 0\n-1 2 0\n-1 -2 0\n");
            Assert.Equal("UNSATISFIABLE", lines[0]);
        }

        [Fact]
        public void solvesWhenDominationLeavesAVariableInNoClause()
        {
            var lines = run("p cnf 3 3\n1 3 0\n-1 3 0\n1 2 3 0\n");
            assertSatisfied(lines, new[] { new[] { 1, 3 }, new[] { -1, 3 }, new[] { 1, 2, 3 } });
        }

        [Fact]
        public void readsProblemTxtWithoutAnArgument()
        {
            var directory = Directory.CreateTempSubdirectory().FullName;
            var oldDirectory = Directory.GetCurrentDirectory();
            File.WriteAllText(Path.Combine(directory, "problem.txt"), "p cnf 1 2\n1 0\n-1 0\n");
            Directory.SetCurrentDirectory(directory);
            try
            {
                Assert.Equal("UNSATISFIABLE", main(new string[0])[0]);
            }
            finally
            {
                Directory.SetCurrentDirectory(oldDirectory);
                Directory.Delete(directory, true);
            }
        }
    }
}
