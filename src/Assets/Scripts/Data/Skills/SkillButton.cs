/*
 * Holds the scene objects, icon, readiness flags and induction and cooldown timers of one skill
 * button as a serializable data record.
 */
using UnityEngine;

[System.Serializable]
public class SkillButton {
    public GameObject buttonGO, iconObject, fxObject, overlayObject, disabledObject;
    public Material fxMaterial;
    public Vector2 uvOffset;
    public Texture2D icon;
    public string name;
    public bool active, ready, usable, inductionON;
    public float induction, inductionMax;
    public bool cooldownON;
    public float cooldown, cooldownMax;
    public SkillClass skill;
}
