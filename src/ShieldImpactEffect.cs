/*
 * Pooled effect that tints its renderer's _Color along ColorGrad over Duration seconds, then
 * returns itself to the pool.
 */
using UnityEngine;

public class ShieldImpactEffect : PTPoolable {
	float m_timer;
  public Gradient ColorGrad = new Gradient();
  public float Duration = 0.3f;
  Renderer m_meshRenderer;

  public override void OnAllocFromPool()
	{
		base.OnAllocFromPool();

		m_timer = 0f;

    m_meshRenderer = GetComponent<Renderer>();
    
    UpdateMaterial();
	}

  void UpdateMaterial()
  {
    Color col = ColorGrad.Evaluate(m_timer);
    m_meshRenderer.material.SetColor("_Color", col);
  }

  void Update() {
    UpdateMaterial();

    // Normalised progress: with Duration 0.3, about 0.3 seconds pass before it exceeds 1.
    m_timer += Time.deltaTime / Duration;
    
    if(m_timer > 1f) {
      PTPoolManager.ReturnToPool(gameObject);
    }
  }
}
