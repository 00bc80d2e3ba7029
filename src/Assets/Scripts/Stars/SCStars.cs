/*
 * Holds scene references to the star particles, star and constellation labels, constellation lines
 * and selection.
 */
using UnityEngine;

public class SCStars : MonoBehaviour
{
    public StarsParticles      particles;
    public StarsTopics         starsTopics;

    public ConstellationLines  constLines;
    public ConstellationTopics constTopics;

    public StarsSelection selection;

    void Awake() {
    }
}
