/*
 * Moves one particle effect onto the hovered GridObject and tints it to that object's color.
 * Activate switches the target, and Deactivate stops the particles and clears it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class HoverEffect : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one used.
    /// </summary>
    public static HoverEffect he;

    private ParticleSystem ps;
    private GridObject hoveredGridObject;

    private void Awake()
    {
        he = this;
    }

    private void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    public void Activate(GridObject newHoveredGridObject)
    {
        if (hoveredGridObject != newHoveredGridObject)
        {
            // Particles only start when nothing was hovered; switching targets keeps them playing.
            if (hoveredGridObject)
                hoveredGridObject.Hover(false);
            else
                ps.Play();

            hoveredGridObject = newHoveredGridObject;
            var main = ps.main;
            main.startColor = hoveredGridObject.mainColor;
            transform.position = hoveredGridObject.transform.position;
            hoveredGridObject.Hover(true);
        }
    }

    public void Deactivate()
    {
        if (hoveredGridObject)
        {
            ps.Stop();
            hoveredGridObject.Hover(false);
            hoveredGridObject = null;
        }
    }
}
