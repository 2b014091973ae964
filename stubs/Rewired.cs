// Stand-in for the Rewired input plug-in, not Rewired itself: one player, whose actions the host
// presses with Press.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players = new PlayerHelper();

        public sealed class PlayerHelper
        {
            private Player player = new Player();

            public Player GetPlayer(int playerId) => player;
        }
    }

    public class Player
    {
        // The frame in which each action reads as pressed
        private Dictionary<string, int> presses = new Dictionary<string, int>();

        // The host's call: the action reads as pressed in the next frame
        public void Press(string actionName)
        {
            presses[actionName] = Time.frameCount + 1;
        }

        public bool GetButtonDown(string actionName) => presses.TryGetValue(actionName, out int frame) && frame == Time.frameCount;
    }
}
