/*
 * Orders strings by comparing characters one by one by code value, and puts a shorter string first
 * when it is a prefix of the other. For example, ab against abc gives 2 - 3 = -1, and b against a
 * gives 1.
 */
using System.Collections;
using System.Collections.Generic;

namespace TravelWXLib.Tencent
{
    public class DictionarySort : IComparer
    {
        public int Compare(object oLeft, object oRight)
        {
            string sLeft = oLeft as string;
            string sRight = oRight as string;
            int iLeftLength = sLeft.Length;
            int iRightLength = sRight.Length;
            for (int index = 0; (index < iLeftLength) && (index < iRightLength); index++)
            {
                if (sLeft[index] < sRight[index])
                    return -1;
                else if (sLeft[index] > sRight[index])
                    return 1;
            }

            return iLeftLength - iRightLength;
        }
    }
}
