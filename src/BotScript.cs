/*
 * Picks the robot's face sprite each frame from the shared damage value in GameManager, and adds
 * damage when the robot's velocity changes sharply. tempDamage trails the real damage by 20% of
 * the gap per frame, and while it lags, the Ouch or Suffer face shows. A timer shows a blink face
 * for a quarter second at random intervals. GetDamage runs from both FixedUpdate and Update, and
 * both calls share tempVelocity.
 */
using UnityEngine;

public class BotScript : MonoBehaviour
{
    public Sprite NormalFace;
    public Sprite LittlePainFace;
    public Sprite OuchFace;
    public Sprite RealSufferFace;
    public Sprite DeadFace;
    public Sprite BlinkFace;
    public Sprite DamageBlinkFace;
    float time;
    float tempDamage;
    float interval = 5;
    Vector2 tempVelocity = new Vector2();

    private bool Dead { get { return GameManager.Instance.Damage >= 100; } }
    private bool LittlePain { get { return GameManager.Instance.Damage > 60; } }
    /// <summary>
    /// Ouch and Suffer are true only while tempDamage still lags behind a recent damage increase;
    /// LittlePain (above 60) decides which of the two applies.
    /// </summary>
    private bool Ouch { get { return tempDamage < GameManager.Instance.Damage && !LittlePain; } }
    private bool Suffer { get { return tempDamage < GameManager.Instance.Damage && LittlePain; } }

    // Use this for initialization
    void Start()
    {
    }

    void FixedUpdate()
    {
        GetDamage();
    }
    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        GetDamage();

        // Once time passes interval, the blink face shows unless a hurt or dead face takes
        // priority.
        if (time > interval && !Ouch && !Dead && !Suffer) { GetComponent<SpriteRenderer>().sprite = !LittlePain ? BlinkFace : DamageBlinkFace; }

        if (time > interval + 0.25f)
        {
            time = 0;
            // The int overload of Random.Range excludes the max, so the next blink comes after 3
            // to 7 seconds.
            interval = Random.Range(3, 8);
        }

        if (Suffer)
        {
            GetComponent<SpriteRenderer>().sprite = RealSufferFace;
        }
        else if (Ouch)
        {
            GetComponent<SpriteRenderer>().sprite = OuchFace;
        }
        else if (LittlePain && time < interval)
        {
            GetComponent<SpriteRenderer>().sprite = LittlePainFace;
        }

        if (Dead) { GetComponent<SpriteRenderer>().sprite = DeadFace; }
        else if (!Dead && GetComponent<SpriteRenderer>().sprite == DeadFace)
        {
            GetComponent<SpriteRenderer>().sprite = NormalFace;
        }

        tempDamage += (GameManager.Instance.Damage - tempDamage) * 0.2f;

        // Closes the last tiny gap and restarts the blink timer.
        if (GameManager.Instance.Damage - tempDamage < 0.01f && GameManager.Instance.Damage - tempDamage > 0)
        {
            tempDamage = GameManager.Instance.Damage;
            time = 0;
        }

        if (time < interval && !Ouch && !Dead && !Suffer) { GetComponent<SpriteRenderer>().sprite = !LittlePain ? NormalFace : LittlePainFace; }
    }

    private void GetDamage()
    {
        Rigidbody2D body = GetComponent<Rigidbody2D>();

        // The change in velocity since the last sample is squared and scaled. With fixedDeltaTime
        // 0.02, a change of 2 gives (2/0.2)²·0.05 = 5, which rounds to 5 damage; a change of 1
        // gives 1.25, below the threshold of 3.
        float relativeSpeed = ((body.velocity - tempVelocity) / (Time.fixedDeltaTime * 10)).sqrMagnitude * 0.05f;

        if (relativeSpeed > 3f && GameManager.Instance.IsGameOn && !GameManager.Instance.Completed && !GameManager.Instance.CantHurt)
        {
            GameManager.Instance.Damage += (int)Mathf.Round(relativeSpeed);
            Debug.Log(relativeSpeed + ", " + GameManager.Instance.Damage);
        }

        tempVelocity = body.velocity;
    }
}
