/*
 * Reads a DIMACS CNF file named by the single command-line argument, or problem.txt otherwise, and
 * removes dominated clauses. It then runs the DPLL solver, prints SATISFIABLE with a model or
 * UNSATISFIABLE, and prints the elapsed time.
 */
using System;

namespace SimpleSAT
{
    class Program
    {
        static void Main(string[] args)
        {
            string fileName;
            if (args.Length == 1)
                fileName = args[0];
            else
                fileName = "problem.txt";
            var f = CNFFormula.readFromFile(fileName);

            f.removeDominatedClauses();

            var solver = new DPLLSolver();
            // The measured time covers solving and printing the result, but not reading the file
            // or removing clauses.
            var t0 = DateTime.Now;
            if (solver.solve(f))
            {
                Console.WriteLine("SATISFIABLE");
                foreach (var literal in solver.getModel())
                {
                    Console.Write(literal + " ");
                }
                Console.WriteLine();
            }
            else
                Console.WriteLine("UNSATISFIABLE");
            var t1 = DateTime.Now;
            Console.WriteLine("Elapsed time: " + (t1 - t0).TotalSeconds + " seconds.");
        }
    }
}
