using System.Collections.Generic;
using UnityEngine;

public class ParticleSlomotion : MonoBehaviour
{
  public Transform SlomotionSphere;
  public float SlomotionScale = 0.2f;
  ParticleSystem _particleSystem;
  ParticleSystem.Particle[] _particles;
  List<Vector4> _customData;

  void Start()
  {
    _particleSystem = GetComponent<ParticleSystem>();
    // Buffers are sized once from maxParticles; a larger limit set later is not reflected here.
    _particles = new ParticleSystem.Particle[_particleSystem.main.maxParticles];
    _customData = new List<Vector4>(_particleSystem.main.maxParticles);
  }

  void LateUpdate()
  {

    // Current time delta
    var dt_0 = Time.deltaTime;

    // Original time delta
    var dt_1 = dt_0 * (1.0f - SlomotionScale);

    // The number of alive particles.
    int num_particles = _particleSystem.GetParticles(_particles);

    // Employ custom particle data to keep the original velocity.
    _particleSystem.GetCustomParticleData(_customData, ParticleSystemCustomData.Custom1);

    for (int i = 0; i < num_particles; ++i)
    {
      // World space position
      Vector3 position = transform.TransformPoint(_particles[i].position);

      // In the slowmotion area?
      if (Vector3.SqrMagnitude(SlomotionSphere.InverseTransformPoint(position)) < 0.25f && SlomotionSphere.gameObject.activeSelf)
      {
        // Slow down the particle by correcting its velocity with the scale.
        _particles[i].velocity = _customData[i] * SlomotionScale;

        // The current dt is far smaller than the expectation, so the creation
        // time in particles isn't going on as usual. We have to add dt_1 for
        // compensation.
        _particles[i].remainingLifetime += dt_1;
      }
      else
      {
        _particles[i].startColor = Color.white;
        _particles[i].velocity = _customData[i];
      }
    }

    // GetParticles copies the data; edits only apply after writing back the same count.
    _particleSystem.SetParticles(_particles, num_particles);
    _particleSystem.SetCustomParticleData(_customData, ParticleSystemCustomData.Custom1);
  }
}
