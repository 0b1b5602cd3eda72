/*
 * A training waypoint that plays a waiting effect until the player's hurt box enters its trigger.
 * It then switches to a completion effect, disables its box collider and tells the game
 * controller. StartWaypoint re-arms it.
 */
using UnityEngine;

public class WaypointTraining : MonoBehaviour
{
    public ParticleSystem WaitingOnAction;
    public ParticleSystem CompletedAction;

    public TrainingGameController gameController;

    public bool IsFinished;
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        // IsFinished and the disabled collider stop repeated overlaps from calling StateFinished
        // more than once.
        if (other.gameObject.tag == "PlayerHurtBox" && !IsFinished)

        {
            CompletedAction.Play();
            WaitingOnAction.Stop();
            IsFinished = true;
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            gameController.StateFinished();

            gameController.PlaySuccessAudio();
        }
    }

    public void StartWaypoint()
    {
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
        gameObject.SetActive(true);
        WaitingOnAction.Play();
        IsFinished = false;
    }

    /// <summary>
    /// Only the effects and the collider are turned off; the GameObject stays active.
    /// </summary>
    public void TurnOffWaypoint()
    {
        WaitingOnAction.Stop();
        CompletedAction.Stop();

        gameObject.GetComponent<BoxCollider2D>().enabled = false;

    }
}
