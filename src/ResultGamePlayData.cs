/*
 * Plain holder for switch count, score and diamond values, all starting at zero.
 */
using UnityEngine;

public class ResultGamePlayData {

    public int swicthCount;
    public int score;
    public int diamond;

    public ResultGamePlayData()
    {
    }

}
