/*
 * Random helpers built on UnityEngine.Random. They cover inclusive integer ranges, float ranges,
 * picking an index by weight, percentage checks, and picking a target value by relative
 * probability.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elvinex.Util
{
    public static class RandomUtil
    {
        // 范围 [min , max], 左右都包含
        public static int GenerateInt(int min, int max)
        {
            // Unity's integer Range excludes max, so adding one makes it inclusive: (1, 6) draws
            // from 1 to 6.
            return Random.Range(min, max + 1);
        }

        public static float GenerateFloat(float min, float max)
        {
            // Unity's float Range includes both ends.
            return Random.Range(min, max);
        }

        /// <summary>
        /// 按权重随机，返回该列表中无权重值的下标
        /// </summary>
        /// <param name="weightList">权重列表</param>
        /// <returns></returns>
        public static int GenerateInt(List<int> weightList)
        {
            if (weightList == null || weightList.Count == 0)
            {
                return -1;
            }

            var total = weightList.Sum();
            // Example: weights [2, 3, 5] give a total of 10 and a result from 0 to 9. Results 0–1
            // pick index 0, 2–4 pick index 1 and 5–9 pick index 2.
            var result = Random.Range(0, total);
            // If the loop never breaks, for example when all weights are zero, index 0 is
            // returned.
            var idx = 0;
            var tmp = 0;
            for (var i = 0; i < weightList.Count; i++)
            {
                tmp += weightList[i];
                if (result < tmp)
                {
                    idx = i;
                    break;
                }
            }

            return idx;
        }

        /// <summary>
        /// 根据概率判断该事件是否发生
        /// </summary>
        /// <param name="percent">0-100的值</param>
        /// <returns>发生概率</returns>
        public static bool RandomByProbability(int percent)
        {
            // Draws 0–99, so a percent of 30 is true for 30 of the 100 values; 0 or less is never
            // true and 100 or more is always true.
            var result = GenerateInt(0, 99);

            if (result < percent)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 通过目标数」概率来选取目标数
        /// </summary>
        /// <param name="targetArr">目标数组</param>
        /// <param name="probabilityArr">概率数组</param>
        /// <returns>选取结果</returns>
        public static int RandomByTargetAndProbability(int[] targetArr, int[] probabilityArr)
        {
            var totalProbability = 0;
            var currentProbability = 0;
            foreach (var i in probabilityArr)
            {
                totalProbability += i;
            }

            // Float draw that includes both ends; for example, probabilities [1, 3] give a value
            // from 0 to 4.
            var result = GenerateFloat(0, totalProbability);

            // Accumulates from the last entry backwards. With [1, 3], a draw up to 3 returns the
            // last target and a draw above 3 returns the first. targetArr needs at least as many
            // entries as probabilityArr.
            for (var i = probabilityArr.Length - 1; i >= 0; i--)
            {
                currentProbability += probabilityArr[i];
                if (result <= currentProbability)
                {
                    return targetArr[i];
                }
            }

            // Reached when the loop finds nothing, for example with an empty probability array,
            // where the total and the draw are both 0.
            return 0;
        }
    }
}
