/*
 * Provides the shared machinery for SAT solvers that encode a literal as a signed int, where a
 * negative value is the negated variable. A three-valued assignment per variable sits in model,
 * with variable v at position v-1. The evaluators judge clauses and the whole formula against it,
 * and the pure-literal and unit-clause tests build on them. init must run before any helper, since
 * it sets f, model and the variable-to-clause index. Subclasses implement solve, and getModel
 * turns the final assignment into literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SimpleSAT
{
    abstract class SATSolver
    {
        /// <summary>
        /// Starts with every entry UNDECIDED; setVariable writes it and getValueInCurrentModel
        /// reads it.
        /// </summary>
        protected List<variableState> model;
        /// <summary>
        /// Maps a variable number to the indices of clauses holding it in either polarity, so a
        /// variable's clauses are found without scanning the formula.
        /// </summary>
        protected Dictionary<int, HashSet<int>> clausesByVariables;
        protected CNFFormula f;

        public abstract bool solve(CNFFormula f);

        /// <summary>
        /// Flips the stored value for a negative literal: with variable 3 FALSE, literal -3 yields
        /// TRUE, while UNDECIDED stays UNDECIDED.
        /// </summary>
        protected variableState getValueInCurrentModel(int literal)
        {
            if (literal < 0)
            {
                if (model[-literal-1] == variableState.UNDECIDED)
                    return variableState.UNDECIDED;
                else
                    return model[-literal-1] == variableState.FALSE ? variableState.TRUE : variableState.FALSE;
            }
            else
            {
                return model[literal - 1];
            }
        }

        /// <summary>
        /// One TRUE literal satisfies the clause, so an empty clause is never true.
        /// </summary>
        protected bool isTrueInCurrentModel(int clauseNumber)
        {
            foreach (int literal in f.clauses[clauseNumber])
            {
                if (getValueInCurrentModel(literal) == variableState.TRUE)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Any TRUE or UNDECIDED literal makes this false, so an empty clause counts as falsified.
        /// </summary>
        protected bool isFalseInCurrentModel(int clauseNumber)
        {
            foreach (int literal in f.clauses[clauseNumber])
            {
                if (getValueInCurrentModel(literal) != variableState.FALSE)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Decided means satisfied, or with every literal FALSE. An UNDECIDED literal only leaves
        /// it undecided if no later literal is TRUE.
        /// </summary>
        protected bool isDecidedInCurrentModel(int clauseNumber)
        {
            bool foundUndecided = false;
            foreach (int literal in f.clauses[clauseNumber])
            {
                variableState state = getValueInCurrentModel(literal);
                switch (state)
                {
                    case variableState.TRUE:
                        return true;
                    case variableState.UNDECIDED:
                        foundUndecided = true;
                        break;
                    default:
                        break;
                }
            }
            if (foundUndecided)
                return false;
            return true;
        }

        protected bool isFormulaTrueInCurrentModel()
        {
            for (int i = 0; i < f.clauses.Count; i++)
            {
                if (!isTrueInCurrentModel(i))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Both this and isFormulaTrueInCurrentModel can return false on a partial assignment, so
        /// neither implies the other.
        /// </summary>
        protected bool isFormulaFalseInCurrentModel()
        {
            for (int i = 0; i < f.clauses.Count; i++)
            {
                if (isFalseInCurrentModel(i))
                    return true;
            }
            return false;
        }

        protected bool isPositiveInClause(int clauseNumber, int variable)
        {
            foreach(int literal in f.clauses[clauseNumber])
            {
                if (literal == variable)
                    return true;
            }
            return false;
        }

        protected bool isNegativeInClause(int clauseNumber, int variable)
        {
            foreach (int literal in f.clauses[clauseNumber])
            {
                if (literal == -variable)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Also adds index entries for variables that occur in clauses but not in f.variables, so
        /// clausesByVariables lookups for them find a set.
        /// </summary>
        protected void init(CNFFormula f)
        {
            this.f = f;
            model = new List<variableState>(f.variables.Count);
            for (int i = 0; i < f.variables.Count; i++)
                model.Add(variableState.UNDECIDED);
            clausesByVariables = new Dictionary<int, HashSet<int>>();
            foreach (int variable in f.variables)
                clausesByVariables.Add(variable, new HashSet<int>());
            for (int i = 0; i < f.clauses.Count; i++)
            {
                foreach (int literal in f.clauses[i])
                {
                    int variable = literal;
                    if (variable < 0)
                        variable = -variable;
                    if (!clausesByVariables.ContainsKey(variable))
                        clausesByVariables.Add(variable, new HashSet<int>());
                    clausesByVariables[variable].Add(i);
                }
            }
        }

        /// <summary>
        /// Ignores the sign: setVariable(-2, TRUE) makes variable 2 TRUE, not the literal -2.
        /// </summary>
        protected void setVariable(int variable, variableState state)
        {
            if (variable < 0)
            {
                model[-variable-1] = state;
            }
            else
            {
                model[variable-1] = state;
            }
        }

        /// <summary>
        /// Counts only clauses not yet decided. If variable 4 appears positively in an open clause
        /// and negatively only in satisfied ones, it is pure with isPositive true. With no open
        /// clause it is not pure.
        /// </summary>
        protected bool isPureVariable(int i, out bool isPositive)
        {
            bool positive = false;
            bool negative = false;
            foreach (var clause in clausesByVariables[i])
            {
                if(!isDecidedInCurrentModel(clause))
                {
                    if (isPositiveInClause(clause, i))
                        positive = true;
                    if (isNegativeInClause(clause, i))
                        negative = true;
                }
            }
            if (positive && negative)
            {
                isPositive = false;
                return false;
            }
            if (positive)
            {
                isPositive = true;
                return true;
            }
            if(negative)
            {
                isPositive = false;
                return true;
            }
            isPositive = false;
            return false;
        }

        /// <summary>
        /// A clause is unit when it is not satisfied and has exactly one UNDECIDED literal. Take
        /// (1, -2, 3) with 1 FALSE, 2 TRUE and 3 UNDECIDED: unitLiteral becomes 3. A second
        /// UNDECIDED literal, or none, returns false.
        /// </summary>
        protected bool isUnitClause(int clauseNumber, out int unitLiteral)
        {
            unitLiteral = 0;
            if(isTrueInCurrentModel(clauseNumber))
                return false;
            unitLiteral = 0;
            bool foundUndecided = false;
            foreach (int literal in f.clauses[clauseNumber])
	        {
		        if(getValueInCurrentModel(literal) == variableState.UNDECIDED)
                {
                    if (foundUndecided)
                        return false;
                    unitLiteral = literal;
                    foundUndecided = true;
                }
	        }
            if (f.clauses[clauseNumber].Count == 1 && getValueInCurrentModel(f.clauses[clauseNumber][0]) == variableState.UNDECIDED)
            {
                unitLiteral = f.clauses[clauseNumber][0];
                return true;
            }
            if (foundUndecided)
                return true;
            return false;
        }

        /// <summary>
        /// Emits one literal per variable in order. FALSE gives -(i+1), while TRUE and UNDECIDED
        /// both give i+1.
        /// </summary>
        public List<int> getModel()
        {
            List<int> result = new List<int>();
            for (int i = 0; i < model.Count; i++)
            {
                if (model[i] == variableState.FALSE)
                    result.Add(-(i + 1));
                else
                    result.Add(i + 1);
            }
            return result;
        }
    }
}
