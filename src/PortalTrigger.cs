/*
 * Shows a progress bar while something is inside this trigger zone, the portal reports carried
 * parts, the dog is FREE and the sleep controller is not sleeping. Entering subscribes to the
 * dog's state changes: leaving FREE hides the bar and returning to FREE shows it again. Exiting
 * unsubscribes and hides the bar, and waking from sleep shows it again while the zone is still
 * occupied.
 */
using UnityEngine;

public class PortalTrigger : MonoBehaviour
{

    public SleepController sleepController;
    public DogBehaviour DogBehaviour;
    private bool wasTriggered = false;
    public ProgressBarController progressBar;
    public bool DisableOnSleep = true;

    void Awake()
    {
        // Awake moves the object one unit right and Start moves it back, so its position is
        // unchanged after Start.
        transform.position = new Vector3(transform.position.x + 1, transform.position.y, transform.position.z);
        if(DisableOnSleep)
        {
            // This subscribes only when DisableOnSleep is set, and OnDestroy unsubscribes under
            // the same condition.
            sleepController.OnWakeUp += SleepControllerOnOnWakeUp;

        }
    }

    private void SleepControllerOnOnWakeUp()
    {
        if (wasTriggered)
        {
            // On wake-up the bar is shown only if the zone is occupied and the dog is FREE.
            if(DogBehaviour.state != MovementState.FREE)
                return;
            progressBar.SetProgressBarActive(true);
            progressBar.SetProgressBarValue(0);
        }
    }

    void Start()
    {
        transform.position = new Vector3(transform.position.x - 1, transform.position.y, transform.position.z);
    }

    void OnDestroy()
    {
        if (DisableOnSleep)
            sleepController.OnWakeUp -= SleepControllerOnOnWakeUp;
    }


    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        // Entries while nothing is carried are ignored and leave wasTriggered unchanged.
        if (!PortalController.instance.IsHavePartsInBag())
        {
            return;
        }
        wasTriggered = true;
        // Removing the handler before adding it keeps exactly one subscription across repeated
        // entries.
        DogBehaviour.OnStateChange -= DogBehaviourOnOnStateChange;
        DogBehaviour.OnStateChange += DogBehaviourOnOnStateChange;
        if (sleepController.IsSleeping)
            return;

        if (DogBehaviour.state != MovementState.FREE)
            return;

        progressBar.SetProgressBarActive(true);
        progressBar.SetProgressBarValue(0);
    }

    /// <summary>
    /// The unsubscribe here balances the subscribe on enter, which is made once however often it
    /// enters.
    /// </summary>
    public virtual void OnTriggerExit2D(Collider2D other)
    {

        // Exit clears the flag even when the matching entry was ignored.
        wasTriggered = false;

        DogBehaviour.OnStateChange -= DogBehaviourOnOnStateChange;

        progressBar.SetProgressBarActive(false);

    }
    
    private void DogBehaviourOnOnStateChange(MovementState movementState)
    {
        Debug.Log(movementState);
        if (movementState != MovementState.FREE)
        {
            if (progressBar.gameObject.activeInHierarchy)
                progressBar.SetProgressBarActive(false);
        }
        // After a return to FREE, the bar reappears only if it is hidden, the sleep controller is
        // not sleeping, the zone is occupied and parts are still carried.
        if (movementState == MovementState.FREE && !progressBar.gameObject.activeInHierarchy && !sleepController.IsSleeping && wasTriggered && PortalController.instance.IsHavePartsInBag())
        {
            progressBar.SetProgressBarActive(true);
            progressBar.SetProgressBarValue(0);
        }
    }
}
