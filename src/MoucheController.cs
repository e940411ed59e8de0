/*
 * Drives one fly. After a timed birth it chases the player within maxDistance, wanders in a box
 * around where it lost the player, and on the last level heads for the gold wave generator and
 * plays its Gold animation there. Update picks the mode each frame from the distances, then runs
 * the matching rotation and movement pair; movement always follows the current heading, so the
 * rotation step steers the fly. currentSpeed is shared by the move methods and the ChangeSpeed and
 * Boost coroutines. Touching an enabled kill wave starts the death slowdown and darkening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoucheController : MonoBehaviour, IAnimal
{
	private GameObject goldGenerator;
	private Vector3 goldGeneratorPosition;

	private PlayerController player;

	private SpriteRenderer spriteRenderer;
	private Animator animator;
	private Vector2 rotationToReach;

	public float speed = 1f;
	/// <summary>
	/// minDistance and movementTriggerDistance form a hysteresis: the fly stops within minDistance
	/// and only sets off again once the player is beyond movementTriggerDistance.
	/// </summary>
	public float minDistance = 0.5f;
	public float maxDistance = 9f;
	public float movementTriggerDistance = 1f;
	public float thresholdMovementDeceleration = 1f;
	public float maxMovementDecelerationCoeff = 0.1f;
	public float accelerationDuration = 1f;

	public float rotationSpeed = 360f;
	public float thresholdAngleDeceleration = 45f;
	public float maxAngleDecelerationCoeff = 0.2f;

	private float currentSpeed = 0.5f;
	private float currentRotationSpeed = 180f;

	private Vector2 freedomAreaMin = Vector2.zero;
	private Vector2 freedomAreaMax = Vector2.zero;

	/// <summary>
	/// -1 means no approach is under way, so acceleration restarts on each departure.
	/// </summary>
	private float startMovingTime = -1f;

    private float lastRotationUpdateTime = 0f;

	private float distanceFromPlayer = 0f;
	private float distanceFromGoldGen = 0f;
	private bool reachedGoldGen = false;
	private EntitySoundBank sounds;

	private float[] decelerationCoefList = new float[3];

	void Awake()
    {
		player = GameManager.PlayerInstance;
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();

		// spawn
		StartCoroutine("Birth");

		// gold gen
		goldGenerator = GameObject.Find("WaveGenerator Gold");
		// MoveToGoldGen snaps onto this offset point, and distanceFromGoldGen is measured against
		// it.
		goldGeneratorPosition = goldGenerator.transform.position + new Vector3(-0.01f, 0.06f, 0f);
	}

	private IEnumerator Birth()
    {
		// Birth takes 2 s in all: wander box and Birth animation at 0.5 s, Move at 1.6 s, and
		// isAlive only at 2 s, so Update neither moves nor turns the fly before then.
		yield return new WaitForSeconds(0.5f);

		SetFreedomArea(transform.position);

		animator.SetBool("Birth", true);

		yield return new WaitForSeconds(1.1f);

		animator.SetBool("Move", true);
		
		yield return new WaitForSeconds(0.4f);

		isAlive = true;
	}

	private void SetFreedomArea(Vector3 center)
    {
		// A 6-unit box with only y clamped to [-5.6, 5.6]: a centre at y 4 gives y from 1 to 5.6,
		// while x stays within 3 of the centre.
		freedomAreaMin.x = center.x - 3f;
		freedomAreaMin.y = Mathf.Clamp(center.y - 3f, -5.6f, 5.6f);
		freedomAreaMax.x = center.x + 3f;
		freedomAreaMax.y = Mathf.Clamp(center.y + 3f, -5.6f, 5.6f);
	}

	/// <summary>
	/// fillGoldGen is never cleared here and blocks a return to chasing; isDead, once set, keeps
	/// the kill-wave check from firing again.
	/// </summary>
	private bool isAlive = false;
	private bool chasePlayer = false;
	private bool fillGoldGen = false;
	private bool reachedPlayer = false;
	private bool isDead = false;

	private float deathTime;

    private void Update()
    {
        distanceFromPlayer = Vector2.Distance(transform.position, player.transform.position);
        distanceFromGoldGen = Vector2.Distance(transform.position, goldGeneratorPosition);

		// On the last level speed is doubled once, so the later chase, wander and click speeds keep
		// the doubling; endSpeedBoost stops it from doubling again every frame.
		if (!endSpeedBoost && GameManager.Instance.GetCurrentLevelNum() == GameManager.Instance.levels.Count - 1)
        {
			endSpeedBoost = true;
			speed *= 2f;
			StopCoroutine("ChangeSpeed");
			StartCoroutine("ChangeSpeed", speed);
		}

		// switch direction
		if (!fillGoldGen && GameManager.Instance.GetCurrentLevelNum() == GameManager.Instance.levels.Count - 1 && distanceFromGoldGen < 7f)
        {
			chasePlayer = false;
			fillGoldGen = true;

			StartCoroutine("ChangeColor", goldGenerator.GetComponent<WaveGenerator>().waveColor);
		}
		else if (chasePlayer && distanceFromPlayer > maxDistance)
        {
			chasePlayer = false;
			currentRotationSpeed = rotationSpeed / 2f;
			SetFreedomArea(transform.position);

			StopCoroutine("ChangeSpeed");
			StartCoroutine("ChangeSpeed", speed / 2f);
		}
		else if (!chasePlayer && distanceFromPlayer < maxDistance && !fillGoldGen)
        {
			chasePlayer = true;
			currentRotationSpeed = rotationSpeed;

			StopCoroutine("ChangeSpeed");
			StartCoroutine("ChangeSpeed", speed);
		}

		// update movement and rotation

		if (isAlive)
        {
			if (chasePlayer)
            {
				UpdateRotationTowardsPlayer();
				MoveTowardsPlayer();
            }
			else if (fillGoldGen)
            {
				UpdateRotationToGoldGen();
				MoveToGoldGen();
			}
			else
            {
				UpdateRotationAlone();
				MoveAlone();
			}
        }

		// check dying when touching wave
		GameObject[] wavesGameObject = GameObject.FindGameObjectsWithTag("Wave");

		foreach (GameObject waveObj in wavesGameObject)
        {
			WaveController wave = waveObj.GetComponent<WaveController>();

			if (!isDead && wave.IsWaveEnabled() && wave.type == WaveType.Kill && wave.IsTouchingWave(transform.position))
            {
				// die
				animator.SetBool("Dead", true);
				isDead = true;
				deathTime = Time.time;

				StartCoroutine("ChangeColorDeath");
			}
		}
	}

	private void MoveToGoldGen()
    {
		if (reachedGoldGen)
        {
			return;
		}

		// Heading from the z rotation: z 0 gives θ 270° and the vector (0, 1), and z 90 gives θ
		// 360° and (-1, 0), so the fly moves along its local up axis.
		float theta = transform.eulerAngles.z - 90;
		theta = theta > 0 ? theta : theta + 360;
		theta = (theta * Mathf.PI) / 180f;

		Vector3 unitaryVector = new Vector3(-Mathf.Cos(theta), -Mathf.Sin(theta), 0);

		Vector3 movement = unitaryVector * currentSpeed / unitaryVector.magnitude * Time.deltaTime;

		// When the remaining distance is shorter than this frame's step the fly snaps onto the
		// target, and clearing isAlive stops all further movement and turning.
		if (distanceFromGoldGen < movement.magnitude)
        {
			transform.position = goldGeneratorPosition;
			reachedGoldGen = true;
			isAlive = false;
			animator.SetBool("Gold", true);
        }
		else
        {
			transform.position += movement;
        }
    }

	private void UpdateRotationToGoldGen()
    {
		Vector2 rotationToReach = (Vector2) goldGeneratorPosition - (Vector2)transform.position;

		if (reachedGoldGen)
        {
			rotationToReach = Vector2.up;
		}

		float zAngle = transform.eulerAngles.z;

		rotationToReach = rotationToReach.normalized;
		float angle = -Mathf.Atan2(rotationToReach.x, rotationToReach.y) * 180 / Mathf.PI;

		float diff = angle - zAngle;

		// eulerAngles.z is in [0, 360), so zAngle shifts by a turn to take the short way: angle
		// -90 with z 350 gives diff -440, then zAngle -10 and diff -80.
		if (diff > 180f)
        {
			zAngle += 360;
        }
		else if (diff < -180f)
        {
			zAngle -= 360;
		}

		diff = angle - zAngle;

		float decelerationCoeff = 1f;

		// With a 45° threshold and a 0.2 floor, 30° left turns at 0.67 of full rate and 5° left at
		// 0.2.
		if (Mathf.Abs(diff) < thresholdAngleDeceleration)
		{
			decelerationCoeff = Mathf.Clamp(Mathf.Abs(diff) / thresholdAngleDeceleration, maxAngleDecelerationCoeff, 1f);
		}

		float rotationAllowedAtThisStep = currentRotationSpeed * decelerationCoeff * Time.deltaTime;
		// Capping the step at the remaining angle lands the heading exactly on target without
		// overshooting.
		float rotationAllowed = Mathf.Abs(diff) > rotationAllowedAtThisStep ? rotationAllowedAtThisStep * Mathf.Sign(diff) : diff;

		transform.eulerAngles = new Vector3(0, 0, zAngle + rotationAllowed);
	}

	private void MoveAlone()
    {
		float theta = transform.eulerAngles.z - 90;
		theta = theta > 0 ? theta : theta + 360;
		theta = (theta * Mathf.PI) / 180f;

		Vector3 unitaryVector = new Vector3(-Mathf.Cos(theta), -Mathf.Sin(theta), 0);

		Vector3 movement = unitaryVector * currentSpeed / unitaryVector.magnitude * Time.deltaTime;
		transform.position += movement;
	}

	private void UpdateRotationAlone()
    {
		// Every 1.5 s a new direction is drawn; outside the box, the range toward that side
		// shrinks to zero, so above freedomAreaMax.y the y part comes from [-1, 0].
		if ((Time.time - lastRotationUpdateTime) > 1.5f)
		{
			float minXCoeff = -1f;
			float maxXCoeff = 1f;
			float minYCoeff = -1f;
			float maxYCoeff = 1f;

			if (transform.position.y > freedomAreaMax.y)
			{
				maxYCoeff = 0;
			}
			else if (transform.position.y < freedomAreaMin.y)
			{
				minYCoeff = 0;
			}

			if (transform.position.x > freedomAreaMax.x)
			{
				maxXCoeff = 0;
			}
			else if (transform.position.x < freedomAreaMin.x)
			{
				minXCoeff = 0;
			}

			rotationToReach = new Vector2(Random.Range(minXCoeff, maxXCoeff), Random.Range(minYCoeff, maxYCoeff));
			lastRotationUpdateTime = Time.time;
		}

		float zAngle = transform.eulerAngles.z;

		rotationToReach = rotationToReach.normalized;
		float angle = -Mathf.Atan2(rotationToReach.x, rotationToReach.y) * 180 / Mathf.PI;

		float diff = angle - zAngle;

		if (diff > 180f)
		{
			zAngle += 360;
		}
		else if (diff < -180f)
		{
			zAngle -= 360;
		}

		diff = angle - zAngle;

		float decelerationCoeff = 1f;

		if (Mathf.Abs(diff) < thresholdAngleDeceleration)
		{
			decelerationCoeff = Mathf.Clamp(Mathf.Abs(diff) / thresholdAngleDeceleration, maxAngleDecelerationCoeff, 1f);
		}

		float rotationAllowedAtThisStep = currentRotationSpeed * decelerationCoeff * Time.deltaTime;
		float rotationAllowed = Mathf.Abs(diff) > rotationAllowedAtThisStep ? rotationAllowedAtThisStep * Mathf.Sign(diff) : diff;

		transform.eulerAngles = new Vector3(0, 0, zAngle + rotationAllowed);
	}

	private void MoveTowardsPlayer()
    {
		// Between minDistance and movementTriggerDistance, after reaching the player, the fly
		// stays put.
		if ((!reachedPlayer && distanceFromPlayer > minDistance) || (reachedPlayer && distanceFromPlayer > movementTriggerDistance))
		{
			if (startMovingTime == -1f)
            {
				startMovingTime = Time.time;
			}

			// Decided before reachedPlayer is cleared: a first approach accelerates from a floor
			// of 0.5 (0.25 after squaring), while a restart after reaching starts from 0.
			float minCoeffAccel = (!reachedPlayer && distanceFromPlayer > minDistance) ? 0.5f : 0f;
			reachedPlayer = false;

			float theta = transform.eulerAngles.z - 90;
			theta = theta > 0 ? theta : theta + 360;
			theta = (theta * Mathf.PI) / 180f;

            Vector3 unitaryVector = new Vector3(-Mathf.Cos(theta), -Mathf.Sin(theta), 0);

			float decelerationCoeffDeath = 1f;

			if (isDead)
			{
				// Speed factor 1 - (t/0.5)³ for t seconds since death: t 0.25 gives 0.875 and t ≥
				// 0.5 gives 0.
				decelerationCoeffDeath = Mathf.Clamp01(1f - (Time.time - deathTime)/0.5f);
				decelerationCoeffDeath = 1f - decelerationCoeffDeath;
				decelerationCoeffDeath = Mathf.Pow(decelerationCoeffDeath, 3);
				decelerationCoeffDeath = Mathf.Clamp(1f - decelerationCoeffDeath, 0f, 1f);
			}

			float decelerationCoeffFar = 1f;

			if (distanceFromPlayer < thresholdMovementDeceleration)
			{
				// With minDistance 0.5 and threshold 1, d 0.75 gives 1 - 0.5² = 0.75, and d 0.5
				// gives 0, raised to the 0.1 floor.
				decelerationCoeffFar = Mathf.Clamp01((distanceFromPlayer - minDistance) / (thresholdMovementDeceleration - minDistance));
				decelerationCoeffFar = 1 - decelerationCoeffFar;
				decelerationCoeffFar = Mathf.Pow(decelerationCoeffFar, 2);
				decelerationCoeffFar = Mathf.Clamp(1f - decelerationCoeffFar, maxMovementDecelerationCoeff, 1f);
			}

			// acceleration
			float accelerationCoeff = 1f;

			if (Time.time - startMovingTime < accelerationDuration)
			{
				// With a 1 s duration, 0.8 s after starting gives 0.8² = 0.64.
				accelerationCoeff = Mathf.Clamp((Time.time - startMovingTime) / accelerationDuration, minCoeffAccel, 1f);
				accelerationCoeff = Mathf.Pow(accelerationCoeff, 2f);
			}

			decelerationCoefList[0] = accelerationCoeff;
			decelerationCoefList[1] = decelerationCoeffFar;
			decelerationCoefList[2] = decelerationCoeffDeath;

			// Only the strongest slowdown applies, not the product of the three.
			float multCoeffMin = Mathf.Min(decelerationCoefList);

            Vector3 movement = unitaryVector * currentSpeed * multCoeffMin / unitaryVector.magnitude * Time.deltaTime;

			transform.position += movement;
		}

		if (distanceFromPlayer <= minDistance)
		{
			reachedPlayer = true;
			startMovingTime = -1f;
		}

	}

	private void UpdateRotationTowardsPlayer()
    {
		Vector2 rotationToReach = (Vector2)player.transform.position - (Vector2)transform.position;

		float zAngle = transform.eulerAngles.z;

		rotationToReach = rotationToReach.normalized;
		float angle = -Mathf.Atan2(rotationToReach.x, rotationToReach.y) * 180 / Mathf.PI;

		float diff = angle - zAngle;

		if (diff > 180f)
        {
			zAngle += 360;
        }
		else if (diff < -180f)
        {
			zAngle -= 360;
		}

		diff = angle - zAngle;

		float decelerationCoeff = 1f;

		if (Mathf.Abs(diff) < thresholdAngleDeceleration)
        {
			decelerationCoeff = Mathf.Clamp(Mathf.Abs(diff) / thresholdAngleDeceleration, maxAngleDecelerationCoeff, 1f);
		}

		float rotationAllowedAtThisStep = currentRotationSpeed * decelerationCoeff * Time.deltaTime;
        float rotationAllowed = Mathf.Abs(diff) > rotationAllowedAtThisStep ? rotationAllowedAtThisStep * Mathf.Sign(diff) : diff;

		transform.eulerAngles = new Vector3(0, 0, zAngle + rotationAllowed);
	}

	/// <summary>
	/// Full speed on level number 17 within 6.5 units of the generator, or within maxDistance of
	/// the player (exactly equal included); half speed beyond.
	/// </summary>
	private float ComputeCurrentSpeed()
    {
		if (GameManager.Instance.GetCurrentLevelNum() == 17 && distanceFromGoldGen < 6.5f)
        {
			return speed;
		}
        
		if (distanceFromPlayer > maxDistance)
        {
			return speed / 2f;
		}
		else if (distanceFromPlayer < maxDistance)
        {
			return speed;
		}

		return speed;
	}

	private IEnumerator ChangeSpeed(float newSpeed)
    {
		// Linear 1 s ramp from the speed at start: going from 0.5 to 1 reads 0.7 at 0.4 s, then
		// newSpeed is set exactly.
		float initialSpeed = currentSpeed;
		float startTime = Time.time;

		while (Time.time - startTime < 1f)
        {
			currentSpeed = (initialSpeed + ((newSpeed - initialSpeed) * (Time.time - startTime)));
			yield return new WaitForEndOfFrame();

        }

		currentSpeed = newSpeed;
	}

	private IEnumerator Boost()
    {
		// Doubles currentSpeed, then decays linearly back over 1 s, to 1.5× the initial value at
		// 0.5 s, and restores the initial value.
		float initialSpeed = currentSpeed;
		float startTime = Time.time;

		currentSpeed *= 2f;

		while (Time.time - startTime < 1f)
		{
			currentSpeed = (initialSpeed * 2f - ((initialSpeed) * (Time.time - startTime)));
			yield return new WaitForEndOfFrame();

		}

		currentSpeed = initialSpeed;

	}

	private IEnumerator ChangeColor(Color color)
    {
		float startChangeTime = Time.time;
		float transitionDuration = 2f;

		while (Time.time - startChangeTime < transitionDuration)
        {
			spriteRenderer.color = Color.Lerp(Color.white, color, (Time.time - startChangeTime) / transitionDuration);
			yield return new WaitForEndOfFrame();
		}

		spriteRenderer.color = color;
	}

	private IEnumerator ChangeColorDeath()
    {
		// Same 0.5 s span over which MoveTowardsPlayer slows a dead fly to a stop.
		float startChangeTime = Time.time;
		float transitionDuration = 0.5f;

		while (Time.time - startChangeTime < transitionDuration)
		{
			spriteRenderer.color = Color.Lerp(Color.white, Color.black, (Time.time - startChangeTime) / transitionDuration);
			yield return new WaitForEndOfFrame();
		}

		spriteRenderer.color = Color.black;
	}

	/// <summary>
	/// sounds must already be set through SetSoundBank, both here and in DestroyFly.
	/// </summary>
	public void OnGoldAnimEnded()
	{
		AnalyticsManager.OnFlySaved();

		goldGenerator.GetComponent<WaveGenerator>().EnableGoldGenerator();
		goldGenerator.GetComponentInParent<CreditController>().EnableBonus();
		sounds.OnEntityBlossom(gameObject);

		Destroy(gameObject);
	}

	public void DestroyFly()
    {
		AnalyticsManager.OnFlyDies();
		sounds.OnEntityDies(gameObject);
		Destroy(gameObject);
	}

	public void SetSoundBank(EntitySoundBank soundBank)
	{
		sounds = soundBank;
	}

	private bool endSpeedBoost = false;

	/// <summary>
	/// Ignored while a menu is shown; resetting currentSpeed to the base before restarting Boost
	/// keeps repeated clicks from stacking boosts.
	/// </summary>
	void OnMouseDown()
    {
		if (!GameManager.Instance.MenuDisplayed)
        {
			animator.SetTrigger("Click");
			sounds.OnEntityClick();

			StopCoroutine("Boost");
			currentSpeed = ComputeCurrentSpeed();
			StartCoroutine("Boost");
		}
	}
}
