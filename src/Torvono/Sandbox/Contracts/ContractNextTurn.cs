/*
 * Serializable contract describing the next turn: turn, round, stage and acting player.
 */
using System;

namespace Torvono.Sandbox.Contracts
{
    [Serializable]
    public class ContractNextTurn : ContractBase
    {
        public int turn;
        public int round;
        public int stage;
        public string playerToAct;
    }
}
