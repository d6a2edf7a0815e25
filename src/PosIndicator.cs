/*
 * Keeps a marker for a tracked object (Me) that is out of the camera's view, pinned to the top or
 * bottom screen edge and labelled with the whole-unit z distance to the tagged player. Start
 * measures the edge insets once in SetUpBorder. Each Update then projects Me to a top-origin
 * screen point, clamps and flips the marker at the edge Me left by, and rescales it to UI space.
 * The marker is hidden while Me has no enabled CarMove, and it is destroyed when the game ends.
 */
using UnityEngine;

public class PosIndicator:MonoBehaviour {
    public CarMove TargetCarMove;
    public Texture2D tex;
    public int Size = 40;
    public int FontSize = 18;
    public Camera MainCam;
    public Transform Me;
    public Font font;
    public int border = 10;
    public int borderUp;
    public Color TextColor;
    public GameObject GradientSprUp;
    public GameObject GradientSprDown;

    UILabel label;
    UISprite sprite;
    Transform Player;
    Vector2 p1;
    Vector2 p2;

    void Start() {
        label = transform.GetChild(0).GetComponent<UILabel>();
        sprite = GetComponent<UISprite>();

        SetUpBorder();

        // Overrides the inspector value with the sprite's height, which Update uses as the
        // bottom-edge threshold and offset.
        Size = GetComponent<UISprite>().height;

        GameManager.Instance.OnGameEnded += OnGameEnded;
    }

    void OnDestroy() {
        GameManager.Instance.OnGameEnded -= OnGameEnded;
    }

    void Update() {
        if (CheckIgnore()) {
            sprite.alpha = 0;
            return;
        } else {
            sprite.alpha = 1;
        }

        if (Me == null) {
            Destroy(gameObject);
            return;
        }

        if (MainCam == null) {
            MainCam = Camera.main;
        }

        if (Player == null) {
            Player = GameObject.FindWithTag("Player").transform;
        }

        Vector3 projected = MainCam.WorldToScreenPoint(Me.position);
        // A positive dot product means Me is in front of the camera. Behind it the projection
        // comes out mirrored, so x is reflected and y is left unconverted, which reflects y as
        // well.
        if (Vector3.Dot((Me.position - MainCam.transform.position), MainCam.transform.forward) > 0) {
            projected.y = Screen.height - projected.y;
        } else {
            projected.x = Screen.width - projected.x;
        }


        // A top-origin y inside the screen means Me is visible, so the marker is parked off-screen
        // at (-700, 700) rather than hidden.
        if (projected.y > 0 && projected.y < Screen.height) {
            transform.position = new Vector3(-700, 700, 0);
            return;
        }

        bool flip = false;

        // Past the bottom edge: pin to Screen.height, flip the sprite, show the lower gradient,
        // and place x with the bottom inset.
        if (projected.y > Screen.height - Size) {
            flip = true;
            projected.y = Screen.height;
            sprite.flip = UIBasicSprite.Flip.Vertically;
            GradientSprUp.SetActive(false);
            GradientSprDown.SetActive(true);
            label.transform.localPosition = new Vector3(0, 60, 0);

            MapX(border, ref projected);
        }

        if (projected.y < 0) {
            projected.y = 0;
            sprite.flip = UIBasicSprite.Flip.Nothing;
            GradientSprUp.SetActive(true);
            GradientSprDown.SetActive(false);
            label.transform.localPosition = new Vector3(0, -55, 0);

            MapX(borderUp, ref projected);
        }

        // Only the z gap counts, and it is truncated, so 12.9 shows as 12.
        float dist = Mathf.Abs(Player.position.z - Me.position.z);
        dist = (int)dist;
        label.text = dist.ToString();

        // Turns pixels into a 1080-unit-high UI space: a 1920x1080 screen gives a width of 1920, so
        // both keep their scale.
        int width = 1080 * Screen.width / Screen.height;
        // On a 1280x720 screen, width is 1920, so the point (640, 720) becomes (960, 1080).
        projected.y = (1080 * projected.y) / Screen.height;
        projected.x = (width * projected.x) / Screen.width;
        projected.z = 0;


        var localPos = transform.localPosition;
        localPos.x = projected.x;

        // UI y grows upward while projected y grows downward, hence the negation; a flipped marker
        // is raised by Size from the bottom edge.
        if (flip) {
            localPos.y = -(projected.y - Size);
        } else {
            localPos.y = -projected.y;
        }

        transform.localPosition = localPos;
    }

    public void SetBaseColor(Color color) {
        GetComponent<UISprite>().color = color;
    }

    public void SetTweenColors(Color firstColor, Color secondColor) {
        TweenColor tween = GradientSprUp.GetComponent<TweenColor>();
        tween.from = firstColor;
        tween.to = secondColor;

        tween = GradientSprDown.GetComponent<TweenColor>();
        tween.from = firstColor;
        tween.to = secondColor;
    }

    /// <summary>
    /// Finds where the line x = 5.8, y = 0, through depths at the camera's z plus 10 and plus 20,
    /// crosses the screen's bottom and top, and stores each crossing's distance from the right edge
    /// as border and borderUp.
    /// </summary>
    void SetUpBorder() {
        if (MainCam == null) {
            MainCam = Camera.main;
        }

        CameraFixed camFixed = MainCam.GetComponent<CameraFixed>();

        if (camFixed != null) {
            camFixed.UnzoomForMoment();
        }


        float x = 5.8f;
        float depth = MainCam.transform.position.z + 10;
        float depth2 = MainCam.transform.position.z + 20;
        float y = 0;

        Vector3 projected = MainCam.WorldToScreenPoint(new Vector3(x, y, depth));
        projected.y = Screen.height - projected.y;

        Vector3 projected2 = MainCam.WorldToScreenPoint(new Vector3(x, y, depth2));
        projected2.y = Screen.height - projected2.y;

        p1 = new Vector2(projected.x, projected.y);
        p2 = new Vector2(projected2.x, projected2.y);

        Vector2 diff = p1 - p2;

        Vector2 p = new Vector2(projected2.x, projected2.y);

        diff.Normalize();

        float y2 = Screen.height;
        float t = (y2 - p.y) / diff.y;
        float x2 = p.x + diff.x * t;

        border = (int)(Screen.width - x2);


        y2 = 0;
        t = (y2 - p.y) / diff.y;
        x2 = p.x + diff.x * t;

        borderUp = (int)(Screen.width - x2);
    }

    /// <summary>
    /// Maps Me's x, clamped to -5.8..5.8, linearly between the two insets: x = 0 gives scale 0.5
    /// and lands at Screen.width / 2.
    /// </summary>
    void MapX(int border, ref Vector3 projected) {
        float x = Mathf.Clamp(Me.position.x, -5.8f, 5.8f);


        float scale = x - -5.8f;
        scale /= (5.8f - -5.8f);
        projected.x = (Screen.width - (border * 2)) * scale + border;
    }

    /// <summary>
    /// A lost Me also destroys the indicator through OnGameEnded; the CarMove is looked up from Me
    /// once and then cached.
    /// </summary>
    bool CheckIgnore() {
        if (Me == null) {
            OnGameEnded();
            return true;
        }

        if (TargetCarMove == null) {
            TargetCarMove = Me.GetComponent <CarMove>();
        }
        
        if (TargetCarMove == null) {
            return true;
        }

        return TargetCarMove.enabled == false;
    }

    void OnGameEnded() {
        // Unity reports a destroyed component as null, so a late event call does nothing.
        if (this == null) {
            return;
        }

        if (gameObject != null) {
            Destroy(gameObject);
        }
    }
}
