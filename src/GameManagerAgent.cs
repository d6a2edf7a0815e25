using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers for career enemies: switching them in and out of play, and making their health bar
/// and off-screen position indicator.
/// </summary>
public class GameManagerAgent : MonoBehaviour
{
    static GameManagerAgent instance;

    /// <summary>
    /// Turns the enemy's CarMove and AI off or on after delay seconds; the object stays active.
    /// A car switched on with a delay is in play at once (the flow manager counts enemies by their
    /// CarMove) and its AI starts driving after the delay.
    /// </summary>
    public static void SetEnemyAdtiveState(GameObject enemy, bool state, float delay = 0)
    {
        if (delay > 0)
        {
            CarMove car = enemy.GetComponent<CarMove>();
            if (state && car != null)
                car.enabled = true;
            if (instance == null)
            {
                instance = new GameObject("GameManagerAgent").AddComponent<GameManagerAgent>();
            }
            instance.StartCoroutine(SetLater(enemy, state, delay));
            return;
        }
        CarMove move = enemy.GetComponent<CarMove>();
        if (move != null)
            move.enabled = state;
        DozdMoveMentAI ai = enemy.GetComponent<DozdMoveMentAI>();
        if (ai != null)
            ai.enabled = state;
    }

    static IEnumerator SetLater(GameObject enemy, bool state, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (enemy != null)
            SetEnemyAdtiveState(enemy, state);
    }

    public static EnemyHealthBar CreateHealthBarForObject(EnemyHealth health)
    {
        GameObject barObject = new GameObject("HealthBar");
        barObject.transform.SetParent(health.transform);
        barObject.transform.localPosition = Vector3.up * 2;
        barObject.AddComponent<Slider>();
        EnemyHealthBar bar = barObject.AddComponent<EnemyHealthBar>();
        bar.health = health;
        return bar;
    }

    /// <summary>
    /// Builds the indicator under the UI root: its sprite, the distance label as first child and
    /// the two gradient sprites whose colours SetTweenColors sets.
    /// </summary>
    public static PosIndicator CreatePositionIndicatorForObject(Transform target)
    {
        GameObject indicatorObject = new GameObject("PosIndicator");
        UIRoot root = FindObjectOfType<UIRoot>();
        if (root != null)
            indicatorObject.transform.SetParent(root.transform);
        indicatorObject.AddComponent<UISprite>();
        new GameObject("Distance").AddComponent<UILabel>().transform.SetParent(indicatorObject.transform);
        PosIndicator indicator = indicatorObject.AddComponent<PosIndicator>();
        indicator.GradientSprUp = CreateGradient(indicatorObject.transform, "GradientUp");
        indicator.GradientSprDown = CreateGradient(indicatorObject.transform, "GradientDown");
        indicator.Me = target;
        return indicator;
    }

    static GameObject CreateGradient(Transform parent, string name)
    {
        GameObject gradient = new GameObject(name);
        gradient.transform.SetParent(parent);
        gradient.AddComponent<UISprite>();
        gradient.AddComponent<TweenColor>();
        return gradient;
    }
}
