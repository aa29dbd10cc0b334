/*
 * A rock platform on a Rigidbody2D that tips under load. Past rotationLimit it either falls or
 * stops at the limit; when left alone it can glide back to its start pose; and it plays roll, stop
 * and impact sounds. Update prunes the riders, chooses between falling and recentering, updates
 * the roll sounds from angular velocity, stops the rotation at the limit, clamps the angular
 * velocity, and then runs the base update. Callers report riders through AddItemOnPlatform and
 * push through AddForceAtPosition. HasReachedRotationLimit also writes a normalized angle back to
 * rigid.rotation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Magic.Helpers;

[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class UnstablePlatform : FallingPlatform
{
	/// <summary>
	/// When true, the platform stops at rotationLimit instead of starting to fall.
	/// </summary>
	public bool blockAtRotationLimit; //Doit on bloquer l'objet a sa rotation limit
	[Header ("Rotation Unstable")]
	public float rotationLimit = 60f; //La rotation limite
	public bool autoRecenter;
	public bool autoRecenterIsOnlyRotation;
	public float autoCenterDelay = 2; //Temps avec personne dessus avant le retour en position centrée
	public float maxDurationAutoCenter = 3.5f; //Temps en secondes de l'autocenter , peut importe la rotation actuelle, prendra ce temps la pour revenir en position centrée
	public float rotationSpeed = 100f; //Vitesse de rotation de ce rocher
	public float playerFollowSpeed = 18f; //Vitesse a laquelle la platforme suit les inputs du joueur

	public float maxAngularVelocity = 20f; //Valeur maximale de la Vitesse Angulaire du Rigidbody

	[Header("Sound")]
	public string rockRotationRightSE = "GPE_Rock_Huge_Roll_Start_A";
	public string rockRotationLeftSE = "GPE_Rock_Huge_Roll_Start_B";
	public GameObject soundReceiver;
	public float minAngularVelocity = 0.1f;
	public float angularVelocityHeavyThreshold = 15;
	public string rockRotationStopLoopSE = "GPE_Rock_Huge_Roll_Stop_Lp";
	public string rockRotationStopLightSE = "GPE_Rock_Huge_Roll_Stop_Lgt";
	public string rockRotationStopHeavySE = "GPE_Rock_Huge_Roll_Stop_Hvy";
	public float impactVelocityHeavyThreshold = 15;
	public string rockImpactLightSE = "GPE_Rock_Huge_Hit_Lgt";
	public string rockImpactHeavySE = "GPE_Rock_Huge_Hit_Hvy";

	/// <summary>
	/// Riders reported through AddItemOnPlatform; Update drops any that are null or that no longer
	/// collide according to MagicGeometry.CollideWith.
	/// </summary>
	private readonly List<Collider2D> colliderOnMe = new List<Collider2D>();

	private Quaternion initialRot;
	private Vector3 initialPos;
	
	private float timeSinceNobodyOnMe;
	private float lastTimeSomeoneWasOnMeRot;
	private Vector3 lastTimeSomeoneWasOnMePos;
	/// <summary>
	/// Set while someone is on the platform, so that the first recentering frame takes a new
	/// snapshot of the pose to interpolate from.
	/// </summary>
	private bool firstTimeSinceNobodyOnMeAndDelay;
	
	private bool isPlayingSound;
	private float lastAngularVelocitySign;
	private Transform centerOfMass;

	public override void Start()
	{
		base.Start();
		// The Rigidbody2D may sit on a parent object.
		if(!rigid)
			rigid = GetComponentInParent<Rigidbody2D>();
		if(rigid)
		{
			// A child tagged CenterOfMass puts the mass center straight below the body by that
			// child's height: local y 0.8 or -0.8 both give (0,-0.8). Without such a child, the
			// mass center is one unit down and this transform is used instead.
			centerOfMass = MagicGameObject.FindComponentInChildWithTag<Transform>(gameObject, "CenterOfMass");
			if (!centerOfMass)
			{
				centerOfMass = transform;
				rigid.centerOfMass = Vector3.down;
			}
			else
				rigid.centerOfMass = Vector3.down * Mathf.Abs(centerOfMass.localPosition.y);
		}
		initialRot = transform.rotation;
		initialPos = transform.position;
		timeSinceNobodyOnMe = 0;
		if (soundReceiver == null)
			soundReceiver = this.gameObject;
		// Seeds the starting pose for recentering, so recentering also works when nobody has ever
		// stood on the platform.
		lastTimeSomeoneWasOnMeRot = transform.rotation.eulerAngles.z;
		lastTimeSomeoneWasOnMePos = transform.position;
	}

	// Update is called once per frame
	public override void Update()
	{
		//Pour enlever les colliders inutiles
		for (int i = 0; i < colliderOnMe.Count; i++)
		{
			if(colliderOnMe[i] == null
			   || !MagicGeometry.CollideWith(myCol, colliderOnMe[i]))
			{
				colliderOnMe.RemoveAt(i);
				// Steps back one index so the element shifted into the removed slot is checked
				// too.
				i--;
			}
		}

		

		if (!alreadyFalling && !fallen)
		{
			// When the limit is not blocking, reaching it starts the fall, and recentering is
			// skipped.
			if (!blockAtRotationLimit && HasReachedRotationLimit())
			{
				StartFalling();
			}
			else if (autoRecenter)
			{
				if (colliderOnMe.Count <= 0) //Si personne dessus
				{
					timeSinceNobodyOnMe += Time.deltaTime;
					// Recentering begins only once nobody has been on the platform for longer than
					// autoCenterDelay and the spin is below 1 degree per second.
					if (timeSinceNobodyOnMe > autoCenterDelay && Mathf.Abs(rigid.angularVelocity) < 1) //Si le délai attendu est passé
					{
						if (firstTimeSinceNobodyOnMeAndDelay) //min du timer
						{
							firstTimeSinceNobodyOnMeAndDelay = false;
							lastTimeSomeoneWasOnMeRot = transform.rotation.eulerAngles.z;
							lastTimeSomeoneWasOnMePos = transform.position;
						}
						// With a delay of 2 and a duration of 3.5, 3.75 seconds without riders
						// gives (3.75 - 2) / 3.5 = 0.5.
						float lerpTime = Mathf.Max((timeSinceNobodyOnMe - autoCenterDelay) / (maxDurationAutoCenter), 0);
						// Once the value passes 1, the rotation is no longer written.
						if (lerpTime <= 1)
						{
							transform.rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, lastTimeSomeoneWasOnMeRot), initialRot, lerpTime);
						}
						Vector3 diffPos = initialPos - lastTimeSomeoneWasOnMePos;
						// The position moves only when recentering is not rotation-only, the
						// offset is over about 0.316 units (squared 0.1), and the snapshot is not
						// the zero vector; the clamp keeps it at initialPos after the end.
						if(!autoRecenterIsOnlyRotation && diffPos.sqrMagnitude > 0.1f && lastTimeSomeoneWasOnMePos != Vector3.zero)
						{
							transform.position = lastTimeSomeoneWasOnMePos + Mathf.Clamp(lerpTime, 0, 1) * (diffPos);
						}
					}
				}
				else
				{
					timeSinceNobodyOnMe = 0;
					firstTimeSinceNobodyOnMeAndDelay = true;
				}
			}
		}
		var angularVelocity = rigid.angularVelocity;
        //sounds
        if (Mathf.Abs(angularVelocity) < minAngularVelocity)
        {
	        // Nearly still: if a roll sound was playing, the stop-loop event is sent once.
	        if (isPlayingSound)
	        {
		        MagicAudio.SendEventOneShot(rockRotationStopLoopSE, soundReceiver, "Event from UnstablePlatform");
		        isPlayingSound = false;
	        }
        }
        else if (!isPlayingSound || lastAngularVelocitySign != Mathf.Sign(angularVelocity))
        {
	        // A roll event is sent when rolling begins or when the spin changes direction; a
	        // negative sign picks the left event.
	        MagicAudio.SendEventOneShot(Mathf.Sign(angularVelocity) < 0 ? rockRotationLeftSE : rockRotationRightSE,
		        soundReceiver, "Event from UnstablePlatform");
	        isPlayingSound = true;
	        lastAngularVelocitySign = Mathf.Sign(angularVelocity);
        }

		// When blocking is on and the limit is reached, HandleRotationLimit may stop the spin.
		if (blockAtRotationLimit && HasReachedRotationLimit())
		{
			HandleRotationLimit();
        }

		// Clamped every frame, so no force can spin the platform faster than maxAngularVelocity.
		if (rigid)
			rigid.angularVelocity = Mathf.Clamp(rigid.angularVelocity, -maxAngularVelocity, maxAngularVelocity);

		base.Update();
	}
	
	/// <summary>
	/// Ste the rotation speed to 0 if the limit director is the same sens of the platform is goin
	/// ie : the platform is half turned right : if it's going to half left turn, he will stop.
	/// </summary>
	void HandleRotationLimit()
	{
		// Stops the spin only when the last spin direction matches the side of the tilt. The stop
		// sound follows the speed: at or above the heavy threshold it is heavy, above
		// minAngularVelocity it is light, and otherwise it is the loop stop.
		if (lastAngularVelocitySign == Mathf.Sign(rigid.rotation)){
			if (isPlayingSound)
			{
				isPlayingSound = false;
				if (Mathf.Abs(rigid.angularVelocity) >= angularVelocityHeavyThreshold)
					MagicAudio.SendEventOneShot(rockRotationStopHeavySE, soundReceiver, "Event from UnstablePlatform ");
				else if (Mathf.Abs(rigid.angularVelocity) > minAngularVelocity)
					MagicAudio.SendEventOneShot(rockRotationStopLightSE, soundReceiver, "Event from UnstablePlatform ");
				else
					MagicAudio.SendEventOneShot(rockRotationStopLoopSE, soundReceiver, "Event from UnstablePlatform ");
			}

			rigid.angularVelocity = 0;

		}
	}

	/// <summary>
	/// Ajoute si il le faut une force a l'endroit du Rocher
	/// </summary>
	/// <param name="force"></param>
	/// <param name="position"></param>
	public void AddForceAtPosition(Vector2 force, Vector2 position)
	{
		if (rigid && ShouldAddForce(position))
		{
			rigid.AddForceAtPosition(force, position);
		}
	}

	/// <summary>
	/// Return true si il faut ajouter une force a l'emplacement
	/// </summary>
	/// <param name="position"></param>
	/// <returns></returns>
	public bool ShouldAddForce(Vector2 position)
	{
		bool returnValue = false;
		// Example with limit 60 and rotation 70: a push left of the mass center has sign -1, which
		// differs from 1, so it is refused. A push on the right passes all three tests and is
		// allowed.
		if (rigid && blockAtRotationLimit && HasReachedRotationLimit())
		{
			Vector2 ptToCenter = position - (Vector2)centerOfMass.position;
			//Si la force a ce position essaye de faire dépasser la rotation limite
			//On vérifie que si la force veut me faire tourner a droite je suis a plus de 0 < rotation < Pi ou que si la force veut me faire tourner
			// a gauche je suis a plus de Pi < rotation < 2Pi
			if (Mathf.Sign(ptToCenter.x) != Mathf.Sign(rigid.rotation) ||
			    ((Mathf.Sign(ptToCenter.x) < 0) && rigid.rotation < 180 && rigid.rotation > 0) ||
			    ((Mathf.Sign(ptToCenter.x) > 0) && ((rigid.rotation > 180) || (rigid.rotation < 0))))
			{
				returnValue = true;
			}
		}

		return !returnValue;
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		
		// Only collisions on the Ground layer, excluding layer 31, and only with a rigidbody
		// present, play an impact sound.
		if (collision.gameObject.layer != LayerMask.NameToLayer("Ground") 
		    || collision.gameObject.layer == 31
		    || !rigid)
			return;

		// The heavy or light impact sound is chosen by the relative speed of the collision.
		if(collision.relativeVelocity.magnitude >= impactVelocityHeavyThreshold)
			MagicAudio.SendEventOneShot(rockImpactHeavySE, soundReceiver, "Event from UnstablePlatform ");
		else
			MagicAudio.SendEventOneShot(rockImpactLightSE, soundReceiver, "Event from UnstablePlatform ");
	}

	/// <summary>
	/// Add collider if Uniq in to the list of collider that are on me
	/// </summary>
	/// <param name="col"></param>
	public void AddItemOnPlatform(Collider2D col)
	{
		MagicGameObject.AddUniqueList(colliderOnMe, col);
	}

	protected override void EffectiveFalling()
	{
		fallen = true;
		rigid.constraints = RigidbodyConstraints2D.None;
		ActivatePlatformMover();
		// Once falling, the platform is unconstrained and is destroyed after 10 seconds.
		Destroy(gameObject, 10);
	}

	public bool HasReachedRotationLimit()
	{
		// Brings the angle into about -180 to 180 and writes it back: 370 becomes 10, and 200
		// becomes -160. With a limit of 60, 70 and -70 count as reached, and 30 does not.
		var currentRot = rigid.rotation;
		if (currentRot > 360)
		{
			currentRot = currentRot % 360;
			rigid.rotation = currentRot;
		}

		if (Mathf.Abs(currentRot) > 180)
		{
			currentRot += -Mathf.Sign(currentRot) * 360;
			rigid.rotation = currentRot;
		}
		return (currentRot <= 360 - rotationLimit && currentRot > 180 || currentRot <= -rotationLimit ||
		        (currentRot >= rotationLimit && currentRot < 180));
	}
}
