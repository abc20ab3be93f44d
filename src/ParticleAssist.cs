/*
 * An empty edit-mode component that requires a ParticleSystem on its object.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(ParticleSystem))]
public class ParticleAssist : MonoBehaviour
{
}
