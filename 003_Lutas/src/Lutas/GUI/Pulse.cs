/*
 * Animates a float through a queued script of smooth steps toward a destination, waits that hold
 * the value, and a jump back to a marked label. Callers pass elapsed time to Update each frame and
 * read Current. Time that overshoots one action carries into the next, so a long frame skips ahead
 * rather than stalling. Reset rewinds to the start value and the first action but keeps the
 * script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Lutas.GUI
{
    public class Pulse
    {
        /// <summary>
        /// Sentinel stored in curAction once the script runs past its last action. It is negative,
        /// so it cannot clash with an index or with the -1 starting value.
        /// </summary>
        private const int CompletedAction = -5;

        public enum ActionType
        {
            SmoothStep = 0,
            Wait = 1,
            LoopLabel = 2,
            Loop = 3
        }

        struct SAction
        {
            public ActionType type;
            public float time;
            public float destination;
        }

        List<SAction> actions = new List<SAction>();
        int curAction = -1;
        float prevLocation;
        float curActionTimeLeft = 0;
        int loopLocation = 0;

        public float Current { get; private set; }
        public bool Completed { get { return curAction == CompletedAction; } }

        private readonly float Start;

        public Pulse(float start)
        {
            prevLocation = start;
            Start = start;
        }

        public void AddAction(ActionType actionType, float duration, float destination)
        {
            if (actionType == ActionType.LoopLabel)
            {
                // Only the most recent LoopLabel is remembered, and a Loop resumes at the label
                // entry itself, so the label's own duration runs as a wait on each pass.
                loopLocation = actions.Count;
            }

            var action = new SAction()
            {
                type = actionType,
                time = duration,
                destination = destination
            };

            actions.Add(action);
        }

        public void Reset()
        {
            Current = Start;
            prevLocation = Start;
            curAction = -1;
            curActionTimeLeft = 0;
        }

        public void Update(float milliseconds)
        {
            if (curAction == CompletedAction) return;
            float prevActionTimeLeft = curActionTimeLeft;
            curActionTimeLeft -= milliseconds;

            while (curActionTimeLeft <= 0)
            {
                // Removes the time the ending action still had, leaving the overshoot; e.g. with
                // 30 left, Update(50) leaves 20, so a following 200-long action starts with 180
                // left.
                milliseconds -= prevActionTimeLeft;

                // The finished step's target becomes the start of the next SmoothStep, so
                // consecutive steps chain without jumps.
                if (curAction >= 0)
                {
                    if (actions[curAction].type == ActionType.SmoothStep)
                        prevLocation = actions[curAction].destination;
                }

                ++curAction;

                if (curAction == actions.Count)
                {
                    curAction = CompletedAction;
                    return;
                }

                // A Loop action's own duration is never used; control moves straight to the label.
                if (actions[curAction].type == ActionType.Loop)
                {
                    curAction = loopLocation;
                }

                prevActionTimeLeft = actions[curAction].time;
                curActionTimeLeft = actions[curAction].time - milliseconds;
            }
            
            // Calculate the time the action has been running
            float timeSinceStart = (actions[curAction].time - curActionTimeLeft);

            // Calculate what point in the current action we are at
            float smoothStepPoint = timeSinceStart / actions[curAction].time;

            // Calculate the SmoothStep of this action
            switch (actions[curAction].type)
            {
                case ActionType.SmoothStep:
                    Current = MathHelper.SmoothStep(prevLocation, actions[curAction].destination, smoothStepPoint);
                    break;
            }
        }
    }
}
