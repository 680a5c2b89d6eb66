/*
 * Tests CNFFormula by building formulas directly through its public variables and clauses lists,
 * or by going through temporary files. The cases cover resolving clause pairs, adding only new
 * resolvents, a write/read round trip, DIMACS parsing, and removing dominated clauses. Each test
 * builds its own formula, so no state is shared.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SimpleSAT.Tests
{
    public class CNFFormulaTests
    {
        /// <summary>
        /// Sets the variables to 1, 2, 3 whatever the clauses hold, and copies each array into a
        /// new list.
        /// </summary>
        static CNFFormula formula(params int[][] clauses)
        {
            var f = new CNFFormula();
            f.variables.AddRange(new[] { 1, 2, 3 });
            foreach (var clause in clauses)
                f.clauses.Add(new List<int>(clause));
            return f;
        }

        [Fact]
        public void computeResolventsPairsOppositeLiteralsAndDropsTautologies()
        {
            var f = new CNFFormula();
            Assert.Equal(new[] { new List<int> { 2, 3 } }, f.computeResolvents(new List<int> { 1, 2 }, new List<int> { -1, 3 }));
            // Resolving on 1 gives {2,-2} and resolving on 2 gives {1,-1}; both are tautologies,
            // so nothing is returned.
            Assert.Empty(f.computeResolvents(new List<int> { 1, 2 }, new List<int> { -1, -2 }));
            Assert.Empty(f.computeResolvents(new List<int> { 1, 2 }, new List<int> { 1, 3 }));
        }

        [Fact]
        public void addResolventsAddsNewResolventsOnly()
        {
            var f = formula(new[] { 1, 2 }, new[] { -1, 3 }, new[] { -2 });
            f.addResolvents();
            // Resolvents come after the original clauses in pair order: {1,2} with {-1,3} gives
            // {2,3}, then {1,2} with {-2} gives {1}.
            Assert.Equal(new[] { new List<int> { 1, 2 }, new List<int> { -1, 3 }, new List<int> { -2 }, new List<int> { 2, 3 }, new List<int> { 1 } }, f.clauses);

            // {1} and {-1} give the empty clause, {2,3} and {-2,3} give {3} again: neither is added.
            f = formula(new[] { 1 }, new[] { -1 }, new[] { 2, 3 }, new[] { -2, 3 }, new[] { 3 });
            f.addResolvents();
            Assert.Equal(5, f.clauses.Count);
        }

        [Fact]
        public void writeToFileIsReadBackByReadFromFile()
        {
            var file = Path.GetTempFileName();
            formula(new[] { 1, -2 }, new[] { 3 }).writeToFile(file);
            var f = CNFFormula.readFromFile(file);
            // The file is deleted before the asserts, so a failing assert leaves no file behind.
            File.Delete(file);
            Assert.Equal(new[] { 1, 2, 3 }, f.variables);
            Assert.Equal(new[] { new List<int> { 1, -2 }, new List<int> { 3 } }, f.clauses);
        }

        [Fact]
        public void readFromFileSkipsCommentsAndJoinsClauseLines()
        {
            var file = Path.GetTempFileName();
            // "1 -2" and "3 0" join into {1,-2,3}, and "0 3 0" yields an empty clause and then
            // {3}. As the expected result shows, the "%" line and what follows add no clause.
            File.WriteAllText(file, "c first\nc second\np cnf 3 3\n1 -2\n3 0\nc inside\n0 3 0\n%\n0\n");
            var f = CNFFormula.readFromFile(file);
            File.Delete(file);
            Assert.Equal(new[] { 1, 2, 3 }, f.variables);
            Assert.Equal(new[] { new List<int> { 1, -2, 3 }, new List<int>(), new List<int> { 3 } }, f.clauses);
        }

        [Fact]
        public void removeDominatedClausesRemovesStrictSupersetsOnly()
        {
            // {1,2,3} strictly contains {3,1} whatever the literal order, so it is dropped; the
            // duplicate {2} clauses are equal, so both stay.
            var f = formula(new[] { 1, 2, 3 }, new[] { 3, 1 }, new[] { 2 }, new[] { 2 });
            f.removeDominatedClauses();
            Assert.Equal(new[] { new List<int> { 3, 1 }, new List<int> { 2 }, new List<int> { 2 } }, f.clauses);
        }
    }
}
