/*
 * Measures wall-clock time between paired StartProfiling and StopProfiling calls for each name,
 * averaging every 11 samples, and Draw lists each name with its latest average in milliseconds
 * down the screen. StopProfiling needs an earlier StartProfiling with the same name, or the
 * dictionary lookup throws.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Reactor.Managers
{
    public class TimeProfile
    {
        public DateTime startTime;
        private int sampleCount;
        public float averageTime;
        private float collectedSamples;

        public void StartFrame()
        {
            startTime = DateTime.Now;
        }

        public void EndFrame()
        {
            float elapsedTime = (float)DateTime.Now.Subtract(startTime).TotalMilliseconds;
            collectedSamples += elapsedTime;
            sampleCount++;

            // The average is published after the eleventh sample, e.g. eleven frames totalling 22
            // ms give 2 ms; until then averageTime keeps its previous value, 0 at first.
            if (sampleCount > 10)
            {
                averageTime = collectedSamples / sampleCount;
                sampleCount = 0;
                collectedSamples = 0;
            }
        }
    }

    public static class Profiler
    {
        static Dictionary<string, TimeProfile> timingProfiles = new Dictionary<string, TimeProfile>();

        public static void StartProfiling(string functionName)
        {
            TimeProfile newProfile = new TimeProfile();
            // Only the first call for a name stores a profile; later calls restart the stored
            // profile's timer.
            if (!timingProfiles.ContainsKey(functionName))
            {
                timingProfiles.Add(functionName, newProfile);
            }

            timingProfiles[functionName].StartFrame();
        }

        public static void StopProfiling(string functionName)
        {
            timingProfiles[functionName].EndFrame();
        }

        public static void LogAllocation(Type t)
        {

        }

        public static void ClearContentLog()
        {
        }

        public static void LogContentLoad(string assetName)
        {
        }

        public static void Draw()
        {
            Vector2 stringPos = new Vector2(50, 150);
            foreach (string profileName in timingProfiles.Keys)
            {
                Rendering.Render.g_Render.DrawStringBorder(profileName + ": " + timingProfiles[profileName].averageTime + "ms",
                    Rendering.Render.g_Render.debugFont,
                    stringPos,
                    Color.White,
                    0.0f,
                    Vector2.Zero,
                    1.0f,
                    1.2f,
                    Color.Black);
                // Each entry sits one debug-font line, the height of a capital I, below the last.
                stringPos.Y += Rendering.Render.g_Render.debugFont.MeasureString("I").Y;
            }
        }
    }
}
