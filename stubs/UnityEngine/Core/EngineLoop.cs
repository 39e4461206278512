// Part of the UnityEngine stand-in: plays the Unity player's frame loop. Step(dt) runs one frame; Run(seconds) runs
// frames of 1/30 s.
using System;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private const float FixedStep = 0.02f;
        private static float s_FixedAccumulator;

        // Raised once per frame after LateUpdate and the coroutines, before end-of-frame destruction.
        public static event Action FrameTick;

        // Raised once per frame after the Update calls, before the coroutines: where a library driven by
        // its own MonoBehaviour's Update runs (LeanTween).
        public static event Action UpdateTick;

        public static void Step(float dt)
        {
            FrameSynchronizationContext.Install();
            Time.Advance(dt);
            SceneManagement.SceneManager.StepOperations();
            Lifecycle.RunStarts();
            s_FixedAccumulator += Math.Min(Time.deltaTime, 1f / 3f);
            while (s_FixedAccumulator >= FixedStep)
            {
                s_FixedAccumulator -= FixedStep;
                Lifecycle.Broadcast("FixedUpdate");
                Physics.StepTriggers();
            }
            Lifecycle.Broadcast("Update");
            Raise(UpdateTick);
            FrameSynchronizationContext.RunPosted();
            Coroutine.ResumeAll(false);
            MonoBehaviour.RunInvocations();
            Lifecycle.Broadcast("LateUpdate");
            Raise(FrameTick);
            Lifecycle.ProcessDestroys();
            Coroutine.ResumeAll(true);
            Lifecycle.ProcessDestroys();
        }

        private static void Raise(Action tick)
        {
            if (tick == null)
                return;
            foreach (Action handler in tick.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 30f - 1e-3f);
            for (int i = 0; i < frames; i++) Step(1f / 30f);
        }
    }
}
