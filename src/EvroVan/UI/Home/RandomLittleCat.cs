/*
 * Plays animations for the little cat on the home screen. Start picks the animation set for the
 * current trigger cat, and CheckAnimation waits one frame and then plays a weighted random pick
 * from that set.
 */
using System.Collections;
using System.Collections.Generic;
using Elvinex.Util;
using static EvroVan.Common.Constant;
using UnityEngine;

public static class CatRandomAnimationName
{
    /// <summary>
    /// Each set lists normal, shake and jump in that order, matching indices 0, 1 and 2.
    /// </summary>
    public static readonly string[] cat1 = {"cat_1_normal", "cat_1_shake", "cat_1_jump"};
    public static readonly string[] cat3 = {"cat_3_normal", "cat_3_shake", "cat_3_jump"};
    public static readonly string[] cat4 = {"cat_4_normal", "cat_4_shake", "cat_4_jump"};
}

namespace EvroVan.UI.Home
{
    public class RandomLittleCat : MonoBehaviour
    {
        public Animator animator;

        private string[] catAnimNow;
        readonly int[] targetArr = {0, 1, 2};
        /// <summary>
        /// These weights pair with targetArr: index 0 (normal) has weight 4, and shake and jump
        /// have weight 1 each.
        /// </summary>
        readonly int[] probability = {4, 1, 1};


        public void ChooseRandomAnimationToPlay()
        {
            var num = RandomUtil.RandomByTargetAndProbability(targetArr, probability);
            // catAnimNow is set in Start, so this needs Start to have run first.
            PlayAnimation(catAnimNow[num]);
        }

        IEnumerator CatRandomAnimationController()
        {
            yield return null;
            ChooseRandomAnimationToPlay();
        }

        public void CheckAnimation()
        {
            StartCoroutine(CatRandomAnimationController());
        }

        public void PlayAnimation(string animationName)
        {
            // Restarts the named state on layer 0 from normalized time 0, even if it is already
            // playing.
            animator.Play(animationName, 0, 0);
        }

        void Start()
        {
            // Reads triggerCat.id, so a trigger cat must exist. Ids 201, 203 and 204 choose their
            // own sets, and any other id falls back to the cat_3 set.
            switch (Facade.CatRandomService.Get().triggerCat.id)
            {
                case 201:
                    catAnimNow = CatRandomAnimationName.cat1;
                    PlayAnimation("cat_1_normal");
                    break;
                case 203:
                    catAnimNow = CatRandomAnimationName.cat3;
                    PlayAnimation("cat_3_normal");
                    break;
                case 204:
                    catAnimNow = CatRandomAnimationName.cat4;
                    PlayAnimation("cat_4_normal");
                    break;
                default:
                    catAnimNow = CatRandomAnimationName.cat3;
                    PlayAnimation("cat_3_normal");
                    break;
            }
        }
    }
}
