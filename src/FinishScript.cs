using UnityEngine;

/// <summary>
/// Trigger at the goal: the first part of the rover to reach it completes the stage.
/// </summary>
public class FinishScript : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (GameManager.Instance.IsGameOn && !GameManager.Instance.Completed)
        {
            GameManager.Instance.EndStage(true);
        }
    }
}
