/*
 * The states of MainModel's loop and the contract of the models that live through them. A state
 * model's BeInState runs until the state is over; LeaveState makes it end with
 * TaskCanceledException so the loop takes the manually chosen next state.
 */
using System;
using System.Threading.Tasks;

namespace Miner.Models.Base
{
    public interface IState
    {
    }

    public interface IStateModel
    {
        Task BeInState(IState state);
        Task LeaveState();
    }

    public enum PauseType
    {
        Definite,
        Indefinite,
        WhileUserIsActive,
    }

    public class InitialState : IState
    {
        public override string ToString() => "Initial";
    }

    public class PreparingState : IState
    {
        public IState NextState { get; set; }
        public bool RedoBenchmark { get; set; }
        public bool RedoAuthorization { get; set; }

        public override string ToString() => $"Preparing (benchmark: {RedoBenchmark}, authorization: {RedoAuthorization})";
    }

    public class PausedState : IState
    {
        public IState NextState { get; set; }
        public PauseType PauseType { get; set; }
        public TimeSpan Delay { get; set; }

        public override string ToString() => $"Paused ({PauseType}, {Delay})";
    }

    public class MiningState : IState
    {
        public override string ToString() => "Mining";
    }
}

namespace Miner
{
    using Miner.Models.Base;

    /// <summary>The state before the loop starts; the loop never enters it again.</summary>
    public class InitialModel : IStateModel
    {
        private TaskCompletionSource<object> leave;

        public Task BeInState(IState state)
        {
            leave = new TaskCompletionSource<object>();
            return leave.Task;
        }

        public Task LeaveState()
        {
            leave?.TrySetCanceled();
            return Task.FromResult(0);
        }
    }
}
