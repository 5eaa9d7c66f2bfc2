using UnityEngine;

/// <summary>
/// The player's ball: its model, and whether it can die.
/// </summary>
public class BallController : MonoBehaviour
{
    public int BallModelId { get; private set; }
    public bool DontDie { get; private set; }

    public void SetBallModelByID(int id)
    {
        BallModelId = id;
    }

    public void SetDontDie(bool dontDie)
    {
        DontDie = dontDie;
    }
}
