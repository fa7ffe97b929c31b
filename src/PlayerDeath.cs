using UnityEngine;

/// <summary>
/// Death of the body or the magical form: plays the death animation, then restarts from the
/// checkpoint.
/// </summary>
public class PlayerDeath : MonoBehaviour, IDeath
{
    public string deathTrigger = "bulletDeath";
    public float deathDuration = 2f;

    public void BulletDeath()
    {
        // Only the first death counts until the scene is reloaded.
        if (GameSceneManager.instance.isPlayerDead) return;

        GameSceneManager.instance.isPlayerDead = true;
        if (EventManager.instance.OnDieStateStart != null) EventManager.instance.OnDieStateStart(deathTrigger);
        GameSceneManager.instance.playerController.Die();

        TimeManager.instance.StartTimer(deathDuration, delegate
        {
            StaticSceneManager.instance.loadingPanel.StartFadeIn(0.5f);
            TimeManager.instance.StartTimer(0.5f, delegate
            {
                GameSceneManager.instance.RestartFromCheckpoint();
            }, false);
        }, false);
    }
}
