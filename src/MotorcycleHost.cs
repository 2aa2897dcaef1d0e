/*
 * Runs the player's bike: it sets up tire traces on Init, applies the user's steering sensitivity
 * on Play, and brakes harder with added drag on Stop. A hard collision with a rival throws the
 * rival out of control, trades velocity and reports the impulse through onStrikeAI. Triggers on
 * the Rocket layer are disabled and passed to onGetRocket.
 */
using System;
using DG.Tweening;
using UnityEngine;
using ALVOFEN;

public class MotorcycleHost : Motorcycle
{
	public event Action<float> onStrikeAI;

	public event Action<Collider> onGetRocket;

	public static MotorcycleHost Create(MotorcycleTemplate template, int motorLevel, GameWorldMap gameWorldMap)
	{
		return Create<MotorcycleHost>(template, motorLevel, gameWorldMap);
	}

	protected override void Init(GameWorldMap map)
	{
		base.Init(map);
		enableTireTrace = template.enableTireTrace;
		defaultTireEffectName = ThemeManager.Instance.currentTheme.template.defaultTireEffect;
	}

	public override void Play()
	{
		base.Play();
		mcf_horizontal_sensitivity = GameManager.sensitivityValue;
	}

	public override void Stop()
	{
		base.Stop();
		drive = false;
		GetComponent<Rigidbody>().drag = 1f;
		mcf_max_brakeTorque *= 2f;
	}

	private void OnCollisionEnter(Collision collision)
	{
		MotorcycleAI ai = collision.gameObject.GetComponent<MotorcycleAI>();
		// A squared relative speed of 16 means only impacts faster than 4 count.
		if (!(ai != null) || collision.relativeVelocity.sqrMagnitude <= 16f)
		{
			return;
		}
		Transform effect = GameManager.PlayITOEffect("pengzhuang01", collision.transform, 2f);
		effect.position = collision.contacts[0].point;
		effect.forward = -collision.contacts[0].normal;
		ai.mainFSM.NextState = "outControl";
		// Half the relative velocity, with x clamped to ±12, is taken from the rival; the host
		// gains only the z part; for example, x = 8 nudges targetX by 2.4, clamped to 1.5.
		Vector3 velocityChange = collision.relativeVelocity * 0.5f;
		velocityChange.x = Mathf.Clamp(velocityChange.x, -12f, 12f);
		ai.mainRigidbody.velocity -= velocityChange;
		mainRigidbody.velocity += new Vector3(0f, 0f, velocityChange.z);
		targetX += Mathf.Clamp(velocityChange.x * 0.3f, -1.5f, 1.5f);
		if (this.onStrikeAI != null)
		{
			this.onStrikeAI(velocityChange.sqrMagnitude);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == GameWorldUtils.Layer_Rocket)
		{
			// Disabling the collider first ensures a pickup fires only once.
			other.enabled = false;
			if (this.onGetRocket != null)
			{
				this.onGetRocket(other);
			}
		}
	}
}
