/*
 * Holds a CNF formula as clauses of signed integer literals, where k means variable k and -k its
 * negation, and reads and writes it in the DIMACS text layout. readFromFile numbers the variables
 * 1..n from the header and groups literals into clauses at each 0 terminator.
 * removeDominatedClauses drops every clause that contains all literals of some strictly smaller
 * clause. addResolvents performs one round of resolution, using computeResolvents on each pair and
 * addClause to skip empty and duplicate results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SimpleSAT
{
    class CNFFormula
    {
        public List<int> variables;
        public List<List<int>> clauses;

        /// <summary>
        /// Writes the header "p cnf &lt;variables&gt; &lt;clauses&gt;", then one line per clause in
        /// which each literal is followed by a space and the line ends in 0, so [1, -3] becomes "1
        /// -3 0".
        /// </summary>
        public void writeToFile(string file)
        {
            using (StreamWriter outputFile = new StreamWriter(file))
            {
                outputFile.WriteLine("p cnf " + variables.Count + " " + clauses.Count);
                foreach (var clause in clauses)
                {
                    foreach (var variable in clause)
                    {
                        outputFile.Write(variable + " ");
                    }
                    outputFile.WriteLine("0");
                }
            }
        }

        public CNFFormula()
        {
            clauses = new List<List<int>>();
            variables = new List<int>();
        }

        public static CNFFormula readFromFile(string file)
        {
            var formula = new CNFFormula();
            using (var reader = new StreamReader(file))
            {
                var firstLine = reader.ReadLine();
                // Skips leading lines that start with 'c', so the first remaining line is the "p
                // cnf V C" header whose third and fourth tokens are parsed.
                while (firstLine[0] == 'c')
                    firstLine = reader.ReadLine();

                var firstLineParts = firstLine.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                var variablesCount = int.Parse(firstLineParts[2]);
                var clausesCount = int.Parse(firstLineParts[3]);
                for (int i = 0; i < variablesCount; i++)
                {
                    formula.variables.Add(i + 1);
                }

                // Clauses end at a 0, not at a line end, so one clause may span several lines and
                // one line may hold several clauses.
                int clauseNumber = 0;
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    if (line.Trim() == "")
                        continue;
                    if (line[0] == '%')
                        continue;
                    var lineParts = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    if (lineParts[0] == "c")
                    {
                        continue;
                    }
                    foreach (var part in lineParts)
                    {
                        var literal = int.Parse(part);
                        if (literal == 0)
                        {
                            clauseNumber++;
                        }
                        else
                        {
                            // Creates the clause list on its first literal; for example "1 -2 0 3
                            // 0" yields [[1, -2], [3]].
                            while (formula.clauses.Count - 1 < clauseNumber)
                                formula.clauses.Add(new List<int>());
                            formula.clauses[clauseNumber].Add(literal);
                        }
                    }
                }
            }
            return formula;
        }

        /// <summary>
        /// Resolvents of all pairs are collected before any is added, so clauses produced in this
        /// round are not resolved against each other until a later call.
        /// </summary>
        public void addResolvents()
        {
            var resolvents = new List<List<int>>();
            for (int i = 0; i < clauses.Count; i++)
            {
                for (int j = i + 1; j < clauses.Count; j++)
                {
                    var result = computeResolvents(clauses[i], clauses[j]);
                    resolvents.AddRange(result);
                }
            }

            foreach (var resolvent in resolvents)
            {
                addClause(resolvent);
            }
        }

        /// <summary>
        /// For each literal of first whose negation occurs in second, builds the union of both
        /// clauses without that variable, keeping each literal once, and drops the union if it
        /// holds a complementary pair. Example: [1, 2] and [-1, 3] give [[2, 3]], while [1, 2] and
        /// [-1, -2] give the candidates [2, -2] and [1, -1], both dropped, so the result is empty.
        /// </summary>
        public List<List<int>> computeResolvents(List<int> first, List<int> second)
        {
            var literalsAppearing = new List<int>();
            var result = new List<List<int>>();
            foreach (var literal in first)
            {
                if (second.Contains(-literal))
                    literalsAppearing.Add(literal);
            }
            if (!(literalsAppearing.Count > 0))
                return result;
            foreach (var literal in literalsAppearing)
            {
                var correct = true;

                var clause = new List<int>();
                foreach (var l in first)
                {
                    if (l != literal && l != -literal)
                    {
                        if (!clause.Contains(l))
                            clause.Add(l);
                    }
                    if (clause.Contains(-l))
                        correct = false;
                }
                foreach (var l in second)
                {
                    if (l != literal && l != -literal)
                    {
                        if (!clause.Contains(l))
                            clause.Add(l);
                    }
                    if (clause.Contains(-l))
                        correct = false;
                }
                if (correct)
                    result.Add(clause);
            }
            return result;
        }

        /// <summary>
        /// True only when dominatingClause has strictly fewer literals and each of them is in
        /// dominatedClause, so two clauses of equal size never dominate each other.
        /// </summary>
        bool dominates(List<int> dominatingClause, List<int> dominatedClause)
        {
            if (!(dominatingClause.Count < dominatedClause.Count))
                return false;
            foreach (var literal in dominatingClause)
            {
                if (!dominatedClause.Contains(literal))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Removal runs in a second loop because the first one enumerates clauses, which cannot be
        /// modified during enumeration.
        /// </summary>
        public void removeDominatedClauses()
        {
            var dominatedClauses = new List<List<int>>();
            foreach (var item in clauses)
            {
                if (clauses.Any(x => dominates(x, item)))
                    dominatedClauses.Add(item);
            }
            foreach (var dominatedClause in dominatedClauses)
            {
                clauses.Remove(dominatedClause);
            }
        }

        void addClause(List<int> clause)
        {
            if (clause == null || clause.Count == 0)
                return;
            if (clauses.Any(x => equals(x, clause)))
                return;
            clauses.Add(clause);
        }

        /// <summary>
        /// Compares clauses as sets: same length and each literal of clause1 found in clause2, so
        /// [1, -2] equals [-2, 1].
        /// </summary>
        bool equals(List<int> clause1, List<int> clause2)
        {
            if (!(clause1.Count == clause2.Count))
                return false;
            foreach (var literal in clause1)
            {
                if (!clause2.Contains(literal))
                    return false;
            }
            return true;
        }
    }
}
