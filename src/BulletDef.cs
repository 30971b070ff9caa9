/*
 * Asset settings for a bullet type: attack data, speed, streak size, render mesh and material,
 * impact effect.
 */
using UnityEngine;

public class BulletDef : ScriptableObject
{
	public AttackDef				AttackDefiniton;
	public float					Speed;
	public float					Length;
	public float					Width;
	
	public BulletDefRenderType		RenderType;

	public Mesh						RenderMesh;
	public Material 				RenderMtl;
	
	public GameObject				ImpactPrefab;
}
