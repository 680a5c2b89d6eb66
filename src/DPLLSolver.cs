/*
 * Decides satisfiability of a CNFFormula by recursive DPLL search over a three-valued assignment
 * in model, where variable v lives at index v-1. solve resets model to all Undecided, records
 * which clause numbers mention each variable, and starts DPLL at variable 1. Each DPLL call first
 * checks whether every clause is true or some clause is all false. It then forces a pure literal
 * or a unit clause if one exists, and otherwise branches on variable i, true before false. The
 * formula's clause list must not change during solving, because clause numbers index into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SimpleSAT
{
    /// <summary>
    /// The upper-case names are aliases of the same three values.
    /// </summary>
    public enum variableState { T, F, Undecided, TRUE = T, FALSE = F, UNDECIDED = Undecided };

    class DPLLSolver
    {
        List<variableState> model;
        /// <summary>
        /// Maps each variable to the numbers of the clauses it occurs in with either sign; it is
        /// filled by solve and read only by isPureVariable.
        /// </summary>
        Dictionary<int, HashSet<int>> clausesByVariables;

        /// <summary>
        /// Looks up the literal's variable and swaps T and F for a negative literal, leaving
        /// Undecided as it is; with model[2] = T, literal 3 gives T and -3 gives F.
        /// </summary>
        variableState getValueInCurrentModel(int literal)
        {
            if (literal < 0)
            {
                if (model[-literal - 1] == variableState.Undecided)
                    return variableState.Undecided;
                if (model[-literal - 1] == variableState.T)
                    return variableState.F;
                else
                    return variableState.T;
            }
            else
                return model[literal - 1];
        }

        bool isTrueInCurrentModel(int clauseNumber)
        {
            foreach (var literal in f.clauses[clauseNumber])
            {
                if (getValueInCurrentModel(literal) == variableState.T)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A clause counts as false only when every literal is F, so an empty clause is false and a
        /// clause with any undecided literal is not.
        /// </summary>
        bool isFalseInCurrentModel(int clauseNumber)
        {
            foreach (var literal in f.clauses[clauseNumber])
            {
                if (getValueInCurrentModel(literal) != variableState.F)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Decided means some literal is T or every literal is F; a clause with an undecided
        /// literal and no true one is still open.
        /// </summary>
        bool isDecidedInCurrentModel(int clauseNumber)
        {
            bool foundUndecided = false;
            foreach (var literal in f.clauses[clauseNumber])
            {
                switch(getValueInCurrentModel(literal))
                {
                    case variableState.F:
                        break;
                    case variableState.T:
                        return true;
                    case variableState.Undecided:
                        foundUndecided = true;
                        break;
                }
            }
            if (foundUndecided)
                return false;
            return true;
        }

        bool isFormulaTrueInCurrentModel()
        {
            for (int i = 0; i < f.clauses.Count; i++)
            {
                if (!isTrueInCurrentModel(i))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reports a conflict as soon as one clause has all of its literals false.
        /// </summary>
        bool isFormulaFalseInCurrentModel()
        {
            for (int i = 0; i < f.clauses.Count; i++)
            {
                if (isFalseInCurrentModel(i))
                    return true;
            }
            return false;
        }

        bool isPositiveInClause(int clauseNumber, int variable)
        {
            foreach (var literal in f.clauses[clauseNumber])
            {
                if (literal == variable)
                    return true;
            }
            return false;
        }
        bool isNegativeInClause(int clauseNumber, int variable)
        {
            foreach (var literal in f.clauses[clauseNumber])
            {
                if (literal == -variable)
                    return true;
            }
            return false;
        }

        CNFFormula f;
        public bool solve(CNFFormula f)
        {
            this.f = f;
            // Each call rebuilds model and the clause index from the given formula, so one solver
            // object can be used for several formulas in turn.
            model = new List<variableState>(f.variables.Count);
            for (int i = 0; i < f.variables.Count; i++)
            {
                model.Add(variableState.Undecided);
            }

            clausesByVariables = new Dictionary<int, HashSet<int>>();
            foreach (var variable in f.variables)
                clausesByVariables.Add(variable, new HashSet<int>());

            for (int i = 0; i < f.clauses.Count; i++)
            {
                foreach (var literal in f.clauses[i])
                {
                    var variable = literal;
                    if (variable < 0)
                        variable = -variable;
                    if (!clausesByVariables.ContainsKey(variable))
                        clausesByVariables.Add(variable, new HashSet<int>());
                    clausesByVariables[variable].Add(i);
                }
            }

            return DPLL(1);
        }

        void setVariable(int variable, variableState state)
        {
            if (variable < 0)
                model[-variable - 1] = state;
            else
                model[variable - 1] = state;
        }

        /// <summary>
        /// Looks only at clauses that are not yet decided; the variable is pure when it occurs in
        /// them with a single sign, which is returned through isPositive. It is not pure if it
        /// occurs with both signs or in no open clause.
        /// </summary>
        bool isPureVariable(int i, out bool isPositive)
        {
            bool isAffirmative = false;
            bool isNegative = false;

            foreach (var clause in clausesByVariables[i])
            {
                if (isDecidedInCurrentModel(clause))
                    continue;

                if (isPositiveInClause(clause, i))
                    isAffirmative = true;

                if (isNegativeInClause(clause, i))
                    isNegative = true;
            }
            if (isAffirmative && isNegative)
            {
                isPositive = false;
                return false;
            }
            if (isAffirmative)
            {
                isPositive = true;
                return true;
            }
            if (isNegative)
            {
                isPositive = false;
                return true;
            }
            isPositive = false;
            return false;
        }

        /// <summary>
        /// A unit clause is not yet true and has exactly one undecided literal, returned in
        /// unitLiteral, and a second undecided literal ends the check with false. Example: [1, -2,
        /// 3] with 1 = F and 3 = F gives unitLiteral -2.
        /// </summary>
        bool isUnitClause(int clauseNumber, out int unitLiteral)
        {
            unitLiteral = 0;
            if (isTrueInCurrentModel(clauseNumber))
                return false;
            unitLiteral = 0;
            var undecidedExists = false;
            foreach (var literal in f.clauses[clauseNumber])
            {
                if (getValueInCurrentModel(literal) == variableState.Undecided)
                {
                    if (undecidedExists)
                        return false;
                    unitLiteral = literal;
                    undecidedExists = true;
                }
            }
            if (f.clauses[clauseNumber].Count == 1 && getValueInCurrentModel(f.clauses[clauseNumber][0]) == variableState.Undecided)
            {
                unitLiteral = f.clauses[clauseNumber][0];
                return true;
            }
            if (undecidedExists)
                return true;
            return false;
        }

        /// <summary>
        /// Whenever this returns false, model is as it was on entry, because each assignment made
        /// here is reset to Undecided before false is returned; when it returns true, model holds a
        /// satisfying assignment for getModel.
        /// </summary>
        bool DPLL(int i)
        {
            if (isFormulaTrueInCurrentModel())
                return true;
            if (isFormulaFalseInCurrentModel())
                return false;
            if (i > f.variables.Count)
                return false;
            // Variables already set by propagation are passed over without branching.
            if (getValueInCurrentModel(i) != variableState.Undecided)
                return DPLL(i + 1);
            foreach (var variable in f.variables)
            {
                if (getValueInCurrentModel(variable) != variableState.Undecided)
                    continue;
                bool isPositive = false;
                // The pure literal is set to the sign it occurs with, and the search continues at
                // the same i, which may still be undecided. No other value is tried on failure,
                // since that value cannot make a clause false.
                if (isPureVariable(variable, out isPositive))
                {
                    setVariable(variable, isPositive ? variableState.T : variableState.F);
                    if (DPLL(i))
                        return true;
                    setVariable(variable, variableState.Undecided);
                    return false;
                }
            }

            for (int j = 0; j < f.clauses.Count; j++)
            {
                int unitLiteral = 0;
                if (isUnitClause(j, out unitLiteral))
                {
                    // The unit literal is made true; the opposite value would make its clause
                    // false, so if this fails the whole call fails.
                    setVariable(unitLiteral, unitLiteral < 0 ? variableState.F : variableState.T);
                    if (DPLL(i))
                        return true;
                    setVariable(unitLiteral, variableState.Undecided);
                    return false;
                }
            }

            // Branches on variable i: true first, then false, then Undecided again before failure
            // is reported to the caller.
            setVariable(i, variableState.T);
            if (DPLL(i + 1))
                return true;
            setVariable(i, variableState.F);
            if (DPLL(i + 1))
                return true;
            setVariable(i, variableState.Undecided);
            return false;
        }

        /// <summary>
        /// Returns one signed literal per variable, negative for F; an undecided variable is
        /// reported as positive.
        /// </summary>
        public List<int> getModel()
        {
            var result = new List<int>();
            for (int i = 0; i < model.Count; i++)
            {
                if (model[i] == variableState.F)
                    result.Add(-(i + 1));
                else
                    result.Add(i + 1);
            }
            return result;
        }

        public DPLLSolver()
        {
            clausesByVariables = new Dictionary<int, HashSet<int>>();
            model = new List<variableState>();
        }
    }
}
