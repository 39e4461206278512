/*
 * Contract holding the turn, stage and round whose animations ended.
 */
namespace Torvono.Sandbox.Contracts
{
    public class ContractAnimationsEnded : ContractBase
    {
        public int turn;
        public int stage;
        public int round;
    }
}
