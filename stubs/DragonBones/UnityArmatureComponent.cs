// Stand-in for DragonBones' Unity runtime (UnityArmatureComponent and its Animation): plain animation state, nothing drawn.
using System;
using UnityEngine;

namespace DragonBones
{
    public class UnityArmatureComponent : MonoBehaviour
    {
        [NonSerialized] Animation _animation;

        public Animation animation => _animation ??= new Animation();
    }

    public class Animation
    {
        public bool isPlaying { get; private set; }
        public string lastAnimationName { get; private set; } = "";

        public void Play(string animationName, int playTimes = -1)
        {
            lastAnimationName = animationName;
            isPlaying = true;
        }

        public void GotoAndPlayByProgress(string animationName, float progress = 0f, int playTimes = -1) =>
            Play(animationName, playTimes);
    }
}
