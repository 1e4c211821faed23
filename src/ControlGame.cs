/*
 * Runs a tap-to-break box board in Casual, Classic and Survival modes as a single persistent
 * instance. The board lives in BoxMatrix[row, column]. UpdateMap mirrors it into the active mode
 * manager's saved map, and Display draws it from pooled boxes and tiles using kc, fPos and bot. A
 * break arrives as an event: OnBreak starts DespawnBox, which removes and scores the cells queued
 * in BreakField (FindBox can grow that list to a same-colour group), compacts the board with
 * UpdateBoxMatrix, calls the MoveBox callback and then either posts OnLost or saves. OnLost ends
 * the round per mode, OnUseItem spends coins on items aimed at BreakField[0], and a Space at
 * [0][0] in a saved map marks it as empty so CreateMap rolls a new board.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Observer;

public class ControlGame : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the first instance; later copies destroy their own GameObject, and
    /// DontDestroyOnLoad keeps the surviving one across scene loads.
    /// </summary>
    public static ControlGame instance;
    /// <summary>
    /// Pause and Continue only set this flag, and Start and Display reset it to false; nothing in
    /// this class reads it.
    /// </summary>
    public bool isPause = false;

    //  Gameplay Object
    public GameObject Audio;
    public GameObject MenuGame;
    public GameObject playField;
    public GameObject background;
    public GameObject line;
    public GameObject leaderBoard;
    /// <summary>
    /// Box prefabs indexed by (int)BoxColor, so their order must follow the enum; the Stone entry
    /// supplies the stones made in Survival.
    /// </summary>
    public GameObject[] Box;
    /// <summary>
    /// Cells queued for the current break. The first entry is the seed that FindBox grows from and
    /// the cell that every item in OnUseItem is aimed at; DespawnBox removes the box at every
    /// entry.
    /// </summary>
    public List<Location> BreakField = new List<Location>();//Ô nổ
    /// <summary>
    /// DespawnBox invokes this right after UpdateBoxMatrix has retargeted each box's newVt. It is
    /// called without a null check, so it needs a subscriber before the first break or the call
    /// throws.
    /// </summary>
    public System.Action MoveBox;//Xử lý sau khi nổ

    /// <summary>
    /// Display picks back0 when row plus column is even and back1 otherwise, which lays the tiles
    /// out as a checkerboard.
    /// </summary>
    public GameObject back0;
    public GameObject back1;


    [Header("Audio Clip")]
    public AudioClip breaker;
    public AudioClip gameOver;
    public AudioClip gameStart;

    [Header("Menu")]
    public GameObject startMenu;
    public GameObject ingameMenu;

    [Header("Effect")]
    public GameObject scoreObject;
    public GameObject BreakEffect;
    public GameObject BreakEffect2;
    public GameObject ScoreEffect;
    /// <summary>
    /// Indexed [row, column], size by size. Row 0 is the bottom row, because Display places higher
    /// rows higher on screen. Cells hold a colour, Space for empty, or Stone in Survival.
    /// </summary>
    public BoxColor[,] BoxMatrix;

    public GameMode gameMode;

    [Header("Manager")]
    public int size;
    public int score;
    /// <summary>
    /// Score that Casual needs to clear the current level; CountTarget computes it.
    /// </summary>
    public int target;
    public int best;
    /// <summary>
    /// Awake multiplies this once by the background's horizontal scale, so the spacing follows the
    /// screen width.
    /// </summary>
    public float kc = 0.48f;//Khoảng cách giữa các ô
    /// <summary>
    /// Subtracted from the y position of every row. ChangeGameMode replaces it with 0.4 in Casual
    /// and with 0.1 in Classic and Survival, matching the height of the divider line.
    /// </summary>
    public float bot = 0.7f;//Vị trí đáy
    /// <summary>
    /// Awake scales this like kc; the layout code turns it into FirstBoxPos for the current size.
    /// </summary>
    public float fPos = -3.07f;//Vị trí ô đầu tiên
    /// <summary>
    /// DespawnBox clears this while it removes boxes, and sets it again once the board has been
    /// compacted and the lost check has run.
    /// </summary>
    public bool canClick;
    private float camSize;
    /// <summary>
    /// Forces portrait, keeps one instance, and fits the menu, background and board to the screen
    /// before any Start runs. The menu is scaled against a 1080x1920 reference, so a 720x1280
    /// screen gives about 0.667 on both axes.
    /// </summary>
    private void Awake()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        BreakField = new List<Location>();

        //Resize Screen
        MenuGame.transform.localScale = new Vector3((float)Screen.width / 1080, (float)Screen.height / 1920, 1);

        //Resize Background
        Vector3 sizeBG = background.transform.localScale;
        // The bounds are read before the background is rescaled, so dividing the camera's view by
        // them gives the scale that stretches the sprite over the whole view.
        float sizeOriginalBGy = background.GetComponent<SpriteRenderer>().bounds.size.y;
        float sizeOriginalBGx = background.GetComponent<SpriteRenderer>().bounds.size.x;
        // An orthographic camera shows twice its orthographicSize in height, and the width follows
        // the aspect ratio. For example, size 5 on a 1080x1920 screen gives a view of 10 by 5.625
        // world units.
        float worldScreenHeight = Camera.main.orthographicSize * 2f;
        float worldScreenWidth = worldScreenHeight * Screen.width / Screen.height;
        background.transform.localScale = new Vector3(worldScreenWidth, worldScreenHeight);
        sizeBG.y = worldScreenHeight / sizeOriginalBGy;
        sizeBG.x = worldScreenWidth / sizeOriginalBGx;
        background.transform.localScale = sizeBG;

        //Resize Box
        playField.transform.localScale = new Vector3(sizeBG.x, sizeBG.x, 1);
        // playField was scaled uniformly by the background's width factor, so the board fills the
        // screen width at any aspect. kc and fPos get the same factor, so box positions computed
        // later stay in step with the board.
        kc *= sizeBG.x;
        fPos *= sizeBG.x;
    }
    // Start is called before the first frame update
    void Start()
    {
        isPause = false;
        canClick = true;
        // Showing the start menu also returns every pooled box and tile.
        ChangeMenu((int)Menu.Start);
        // The three game events go to handlers that ignore the event parameter; OnBreak and
        // OnUseItem both work from BreakField.
        this.RegisterListener(EventID.OnLost, (param) => OnLost());
        this.RegisterListener(EventID.OnBreak, (param) => OnBreak());
        this.RegisterListener(EventID.OnUseItem, (param) => OnUseItem());
        if (GameManager.isLogin != 0)
        {
            GameServices.Instance.LogIn(null);
        }
    }
    /// <summary>
    /// Only sets the flag; no coroutine or timer is touched.
    /// </summary>
    public void Pause()
    {
        isPause = true;
    }
    public void Continue()
    {
        isPause = false;
    }
    /// <summary>
    /// Restarts the current mode: resets the score, marks the saved board as empty, then rebuilds
    /// and redraws it.
    /// </summary>
    public void Replay()
    {
        UIIngame.instance.ChangeMode((int)IngameMode.Play);
        // SetScore writes the 0 into the mode's manager. CreateMap later reloads score from there,
        // so this call must come first for the restart to begin at 0.
        score = 0;
        SetScore();
        switch (gameMode)
        {
            case GameMode.Casual:
                // A Space at [0][0] is what CreateMap reads as "no saved board", so the next
                // CreateMap rolls a new random board, and SetMap saves that marker. Casual also
                // drops back to level 1.
                CasualGameManager.instance.map[0][0] = BoxColor.Space;
                CasualGameManager.instance.SetMap();
                CasualGameManager.instance.level = 1;
                CasualGameManager.instance.SetLevel();
                break;
            case GameMode.Classic:
                ClassicGameManager.instance.map[0][0] = BoxColor.Space;
                ClassicGameManager.instance.SetMap();
                break;
            case GameMode.Survival:
                SurvivalGameManager.instance.map[0][0] = BoxColor.Space;
                SurvivalGameManager.instance.SetMap();
                break;
        }
        CreateMap();
        Display();
    }
    /// <summary>
    /// Plays a pooled break particle at pos, tinted by colour; Casual uses BreakEffect and the
    /// other modes BreakEffect2. Space has no case, so the prefab's own colour stays. The despawn
    /// coroutine runs on this object.
    /// </summary>
    public void SpawnEffect(Vector3 pos, BoxColor color)
    {
        Transform effect;
        if (gameMode == GameMode.Casual)
        {
            effect = EffectPool.Pool.Spawn(BreakEffect, pos, Quaternion.identity);
        }
        else
        {
            effect = EffectPool.Pool.Spawn(BreakEffect2, pos, Quaternion.identity);
        }
        switch (color)
        {
            case BoxColor.Blue:
                effect.GetComponent<ParticleSystem>().startColor = new Color32(0, 0, 255, 255);
                break;
            case BoxColor.Green:
                effect.GetComponent<ParticleSystem>().startColor = new Color32(0, 255, 0, 255);
                break;
            case BoxColor.Pupple:
                effect.GetComponent<ParticleSystem>().startColor = new Color32(255, 0, 255, 255);
                break;
            case BoxColor.Red:
                effect.GetComponent<ParticleSystem>().startColor = new Color32(255, 0, 0, 255);
                break;
            case BoxColor.Yellow:
                effect.GetComponent<ParticleSystem>().startColor = new Color32(255, 255, 0, 255);
                break;
            case BoxColor.Stone:
                effect.GetComponent<ParticleSystem>().startColor = new Color32(128, 128, 128, 255);
                break;
        }
        StartCoroutine(effect.GetComponent<DespawnEffect>().Despawn());
    }
    /// <summary>
    /// Removes the box at each BreakField cell one at a time and scores it. It then compacts the
    /// board and either signals a loss or saves the map.
    /// </summary>
    public IEnumerator DespawnBox()
    {
        canClick = false;
        // Each cell is worth 10 more than the one before it, starting at 5, so n cells give 5n² in
        // total. For example, 4 cells score 5 + 15 + 25 + 35 = 80.
        int scoreForThisBox = 5;
        UIIngame.instance.ShowComboEffect();
        Vector3 scoreVT;
        // scoreVT is where Casual's ScoreEffect appears after the break; it sits higher when
        // UIStart reports coin use.
        if (gameMode == GameMode.Casual)
        {
            if (UIStart.instance.isUseCoin)
            {
                scoreVT = new Vector3(0f, 4.5f, 0f);
            }
            else
            {
                scoreVT = new Vector3(0.4f, 3.295723f, 0f);
            }
        }
        else
        {
            scoreVT = new Vector3(0f, 4.7f, 0f);
        }
        // For each queued cell, the pool is searched for the active box whose vt is that cell. The
        // 0.11 s wait after each removal spaces out the effects and sounds.
        for (int i = 0; i < BreakField.Count; i++)
        {
            for (int j = 0; j < BoxPool.Pool.transform.childCount; j++)
            {
                Transform box = BoxPool.Pool.transform.GetChild(j);
                if (box.GetComponent<MoveBox>().vt == BreakField[i] && box.gameObject.activeInHierarchy)
                {
                    SpawnEffect(box.position, BoxMatrix[BreakField[i].x, BreakField[i].y]);
                    // The cell is cleared in BoxMatrix before UpdateBoxMatrix runs, so gravity
                    // treats it as empty.
                    BoxMatrix[BreakField[i].x, BreakField[i].y] = BoxColor.Space;
                    SpawnAudio(breaker);
                    BoxPool.Pool.Despawn(box);
                    Transform scoreTransform = ScoreObjectPool.Pool.Spawn(scoreObject);
                    MoveScoreObject script = scoreTransform.GetComponent<MoveScoreObject>();
                    scoreTransform.GetComponentInChildren<Text>().text = scoreForThisBox.ToString();
                    scoreTransform.position = box.position;
                    StartCoroutine(script.Despawn());
                    yield return new WaitForSeconds(0.11f);
                }
            }
            // The cell's points are added after the pool search, whether or not an active box
            // matched it.
            score = score + scoreForThisBox;
            scoreForThisBox += 10;
        }
        // Compaction first retargets the boxes' newVt, and MoveBox then lets listeners act on
        // those targets. In Classic, UpdateBoxMatrix starts SpawnNewBox, which fills BoxMatrix
        // before its first yield, so CheckLost already sees the refilled columns.
        UpdateBoxMatrix();
        MoveBox();
        // A board with no same-colour pair posts OnLost; otherwise the compacted board is saved.
        if (CheckLost())
        {
            this.PostEvent(EventID.OnLost);
        }
        else
        {
            UpdateMap();
        }
        // Clicks are allowed again before the 0.7 s pause, so the score display at the end can
        // overlap the next tap.
        canClick = true;
        yield return new WaitForSeconds(0.7f);
        if (gameMode == GameMode.Casual)
        {
            EffectPool.Pool.Spawn(ScoreEffect, scoreVT, Quaternion.identity);
        }
        // The running score reaches the manager and the UI only here, after the pause.
        SetScore();
    }
    /// <summary>
    /// Level 1 needs 1000. Each level above adds 1800 after an odd level and 2300 after an even
    /// one, so level 2 needs 2800, level 3 needs 5100 and level 4 needs 6900. The result is also
    /// stored in target.
    /// </summary>
    public int CountTarget()
    {
        target = 1000;
        for (int i = 1; i < CasualGameManager.instance.GetLevel(); i ++)
        {
            if (i % 2 == 0)
            {
                target += 2300;
            }
            else
            {
                target += 1800;
            }
        }
        return target;
    }
    /// <summary>
    /// Loads best, score and size from the active mode's manager and builds a new BoxMatrix. A
    /// saved map is copied cell by cell; a Space at [0][0] means there is no saved board, so a
    /// random one is rolled and saved. Ends by drawing the board with Display.
    /// </summary>
    public void CreateMap()
    {
        switch (gameMode)
        {
            case GameMode.Casual:
                target = CountTarget();
                best = CasualGameManager.instance.best;
                score = CasualGameManager.instance.score;
                size = CasualGameManager.instance.size;
                BoxMatrix = new BoxColor[size, size];
                UICasual.instance.Display();
                // In Casual and Survival, gravity leaves no box above a Space, and the left shift
                // runs until a bottom Space has nothing to its right. A compacted board therefore
                // has Space at [0][0] only when it is completely empty, which lets that cell serve
                // as the empty marker.
                if (CasualGameManager.instance.map[0][0] == BoxColor.Space)
                {
                    for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                    {
                        for (int j = 0; j < BoxMatrix.GetLength(1); j++)
                        {
                            // Random.Range with int arguments excludes the upper bound, so only
                            // enum values 0 to 4 are rolled. The chained assignment writes the
                            // same colour to the saved map and to BoxMatrix.
                            int rand = Random.Range(0, 5);
                            CasualGameManager.instance.map[i][j] = BoxMatrix[i, j] = (BoxColor)rand;
                        }
                    }
                    CasualGameManager.instance.SetMap();
                }
                else
                {
                    for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                    {
                        for (int j = 0; j < BoxMatrix.GetLength(1); j++)
                        {
                            // The saved map uses the same [row][column] order as BoxMatrix.
                            BoxMatrix[i,j] = CasualGameManager.instance.map[i][j];
                        }
                    }
                }
                break;
            case GameMode.Classic:
                best = ClassicGameManager.instance.best;
                score = ClassicGameManager.instance.score;
                size = ClassicGameManager.instance.size;
                BoxMatrix = new BoxColor[size, size];
                UIClassicAndSurvival.instance.Display();
                // Loads the same way as Casual but without a target; Classic and Survival share
                // UIClassicAndSurvival.
                if (ClassicGameManager.instance.map[0][0] == BoxColor.Space)
                {
                    for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                    {
                        for (int j = 0; j < BoxMatrix.GetLength(1); j++)
                        {
                            int rand = Random.Range(0, 5);
                            ClassicGameManager.instance.map[i][j] = BoxMatrix[i, j] = (BoxColor)rand;
                        }
                    }
                    ClassicGameManager.instance.SetMap();
                }
                else
                {
                    for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                    {
                        for (int j = 0; j < BoxMatrix.GetLength(1); j++)
                        {
                            BoxMatrix[i, j] = ClassicGameManager.instance.map[i][j];
                        }
                    }
                }
                break;
            case GameMode.Survival:
                best = SurvivalGameManager.instance.best;
                score = SurvivalGameManager.instance.score;
                size = SurvivalGameManager.instance.size;
                BoxMatrix = new BoxColor[size, size];
                UIClassicAndSurvival.instance.Display();
                if(SurvivalGameManager.instance.map[0][0] == BoxColor.Space)
                {
                    for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                    {
                        for (int j = 0; j < BoxMatrix.GetLength(1); j++)
                        {
                            int rand = Random.Range(0, 5);
                            SurvivalGameManager.instance.map[i][j] = BoxMatrix[i, j] = (BoxColor)rand;
                        }
                    }
                    SurvivalGameManager.instance.SetMap();
                }
                else
                {
                    for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                    {
                        for (int j = 0; j < BoxMatrix.GetLength(1); j++)
                        {
                            BoxMatrix[i, j] = SurvivalGameManager.instance.map[i][j];
                        }
                    }
                }
                break;
        }
        Display();
    }
    /// <summary>
    /// Enters a mode from the start menu: sets the menus, places the divider line and the matching
    /// bot, then builds and draws the board. bot must be set before CreateMap, because Display
    /// positions every tile with it.
    /// </summary>
    public void ChangeGameMode(int mode)
    {
        gameMode = (GameMode)mode;
        // Switching to the in-game menu also plays the start sound.
        ChangeMenu((int)Menu.Ingame);
        switch (gameMode)
        {
            case GameMode.Casual:
                UIIngame.instance.ChangeMenu((int)IngameMenu.Casual);
                UIIngame.instance.ChangeMode((int)IngameMode.Play);
                line.transform.position = new Vector3(0, -0.4f, 0);
                bot = 0.4f;
                break;
            case GameMode.Classic:
            case GameMode.Survival:
                UIIngame.instance.ChangeMenu((int)IngameMenu.ClassicAndSurvival);
                UIIngame.instance.ChangeMode((int)IngameMode.Play);
                line.transform.position = new Vector3(0, -0.1f, 0);
                bot = 0.1f;
                break;
        }
        CreateMap();
        Display();
    }
    /// <summary>
    /// Start hides the game view and returns all pooled boxes and tiles; Ingame shows the view and
    /// plays gameStart. Any other value does nothing.
    /// </summary>
    public void ChangeMenu(int menu)
    {
        switch((Menu)menu)
        {
            case Menu.Start:
                {
                    startMenu.SetActive(true);
                    ingameMenu.SetActive(false);
                    line.SetActive(false);
                    BoxPool.Pool.DespawnAll();
                    BackPool.Pool.DespawnAll();
                    break;
                }
            case Menu.Ingame:
                {
                    SpawnAudio(gameStart);
                    startMenu.SetActive(false);
                    ingameMenu.SetActive(true);
                    line.SetActive(true);
                    break;
                }
        }
    }
    /// <summary>
    /// Returns false as soon as a coloured cell has an orthogonal neighbour of the same colour, and
    /// true when no such pair is found. Space and Stone cells never start a pair, so a board
    /// holding only stones and spaces counts as lost.
    /// </summary>
    public bool CheckLost()
    {
        for (int i = 0; i < BoxMatrix.GetLength(0); i++)
        {
            for (int j = 0; j < BoxMatrix.GetLength(1); j++)
            {
                Location left = new Location(i - 1, j);
                Location right = new Location(i + 1, j);
                // Here x is the row and y the column, so "up" is the next column and "down" the
                // previous one.
                Location up = new Location(i, j + 1);
                Location down = new Location(i, j - 1);
                if (BoxMatrix[i, j] != BoxColor.Space && BoxMatrix[i,j] != BoxColor.Stone)
                {
                    if (left.x > 0 && BoxMatrix[i, j] == BoxMatrix[left.x, left.y])
                    {
                        return false;
                    }
                    if (right.x < BoxMatrix.GetLength(0) && BoxMatrix[i, j] == BoxMatrix[right.x, right.y])
                    {
                        return false;
                    }
                    if (up.y < BoxMatrix.GetLength(1) && BoxMatrix[i, j] == BoxMatrix[up.x, up.y])
                    {
                        return false;
                    }
                    if (down.y > 0 && BoxMatrix[i, j] == BoxMatrix[down.x, down.y])
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Applies gravity inside each column, then, depending on the mode, either slides columns left
    /// over empty ones (Casual and Survival) or refills emptied columns (Classic). Only BoxMatrix
    /// and each box's newVt change; vt keeps the box's current cell.
    /// </summary>
    public void UpdateBoxMatrix()
    {
        for (int i = 0; i < BoxMatrix.GetLength(0); i++)
        {
            for (int j = 0; j < BoxMatrix.GetLength(1); j++)
            {
                // Here i is the column and j the row. An empty cell with a box somewhere above it
                // is filled by shifting the column down one row; the top row becomes Space, and
                // j-- makes the same row be checked again. Example, bottom up: [R, Space, Space,
                // G] becomes [R, G, Space, Space] after two shifts.
                if (BoxMatrix[j, i] == BoxColor.Space)
                {
                    if (!CheckUpSpace(new Location(j,i)))
                    {
                        for (int k = j; k < BoxMatrix.GetLength(1) - 1; k++)
                        {
                            BoxMatrix[k,i] = BoxMatrix[k + 1,i];
                            // Rows are shifted bottom up, so a box retargeted from k+1 to k is not
                            // matched again when the loop reaches k+1 and moves the box above it.
                            for (int l = 0; l < BoxPool.Pool.transform.childCount; l++)
                            {
                                Transform box = BoxPool.Pool.transform.GetChild(l);
                                MoveBox mb = box.GetComponent<MoveBox>();
                                if (mb.newVt == new Location(k + 1,i) && box.gameObject.activeInHierarchy)
                                {
                                    mb.newVt = new Location(k,i);
                                }
                            }
                        }
                        BoxMatrix[BoxMatrix.GetLength(0) - 1, i] = BoxColor.Space;
                        j--;
                    }
                }
            }
        }
        // After gravity, an empty bottom cell means the whole column is empty.
        switch (gameMode)
        {
            case GameMode.Casual:
                // An empty column with any box to its right is removed by moving every column from
                // i onward one place left, again in ascending order so that each box is retargeted
                // only once. The last column becomes Space, and i-- rechecks the same index.
                for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                {
                    if (BoxMatrix[0, i] == BoxColor.Space)
                    {
                        if (!CheckRightSpace(i))
                        {
                            for (int j = i; j < BoxMatrix.GetLength(1) - 1; j++)
                            {
                                for (int k = 0; k < BoxMatrix.GetLength(0); k++)
                                {
                                    BoxMatrix[k, j] = BoxMatrix[k, j + 1];
                                    for (int l = 0; l < BoxPool.Pool.transform.childCount; l++)
                                    {
                                        Transform box = BoxPool.Pool.transform.GetChild(l);
                                        MoveBox mb = box.GetComponent<MoveBox>();
                                        if (mb.newVt == new Location(k,j + 1) && box.gameObject.activeInHierarchy)
                                        {
                                            mb.newVt = new Location(k,j);
                                        }
                                    }
                                }
                            }
                            for (int j = 0; j < BoxMatrix.GetLength(0); j++)
                            {
                                BoxMatrix[j, BoxMatrix.GetLength(1) - 1] = BoxColor.Space;
                            }
                            i--;
                        }
                    }
                }
                break;
            case GameMode.Classic:
                // Classic refills every fully emptied column with new random boxes instead of
                // closing the gap.
                for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                {
                    if (BoxMatrix[0, i] == BoxColor.Space)
                    {
                        StartCoroutine(SpawnNewBox(i));
                    }
                }
                break;
            case GameMode.Survival:
                for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                {
                    if (BoxMatrix[0, i] == BoxColor.Space)
                    {
                        if (!CheckRightSpace(i))
                        {
                            for (int j = i; j < BoxMatrix.GetLength(1) - 1; j++)
                            {
                                for (int k = 0; k < BoxMatrix.GetLength(0); k++)
                                {
                                    BoxMatrix[k, j] = BoxMatrix[k, j + 1];
                                    for (int l = 0; l < BoxPool.Pool.transform.childCount; l++)
                                    {
                                        Transform box = BoxPool.Pool.transform.GetChild(l);
                                        MoveBox mb = box.GetComponent<MoveBox>();
                                        if (mb.newVt == new Location(k, j + 1) && box.gameObject.activeInHierarchy)
                                        {
                                            mb.newVt = new Location(k, j);
                                        }
                                    }
                                }
                            }
                            for (int j = 0; j < BoxMatrix.GetLength(0); j++)
                            {
                                BoxMatrix[j, BoxMatrix.GetLength(1) - 1] = BoxColor.Space;
                            }
                            i--;
                        }
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Fills the empty top part of a column with random colours, drops their boxes in from above
    /// the board, and saves the map.
    /// </summary>
    IEnumerator SpawnNewBox(int column)
    {
        // Layout: scale = 10 / size and FirstBoxPos = fPos · (10 / size) · (size − 1) / 9. For
        // size 10 this gives scale 1, FirstBoxPos = fPos and a step of kc; for size 5 it gives
        // scale 2, FirstBoxPos = 8/9 of fPos and a step of 2·kc.
        float scale = 10f / size;
        float FirstBoxPos = (fPos / 9f) * 10f / size * (size - 1);
        int firstEmptyRow = 0;
        // firstEmptyRow ends at the first empty row from the bottom, or at size if the column is
        // full. In that case nothing is spawned.
        while (firstEmptyRow != size && BoxMatrix[firstEmptyRow,column] != BoxColor.Space) { firstEmptyRow++; }
        List<Transform> boxLst = new List<Transform>();
        // BoxMatrix gets the new colours before the first yield. Because StartCoroutine runs a
        // coroutine up to its first yield at once, callers see the filled column immediately.
        for (int i = firstEmptyRow; i < size; i ++)
        {
            int rand = Random.Range(0, 5);
            BoxMatrix[i, column] = (BoxColor)rand;
            Transform box = BoxPool.Pool.Spawn(Box[(int)BoxMatrix[i, column]]);
            // Each box starts at the height of row size + 11, above the board, with vt set to that
            // row and newVt set to its target row. canMove stays false until the staggered loop
            // below releases it.
            box.position = new Vector3(FirstBoxPos + kc * scale * column, FirstBoxPos - bot + kc * scale * (size + 11), 0);
            box.localScale = new Vector3(scale * 1.1f, scale * 1.1f, 0);
            MoveBox script = box.GetComponent<MoveBox>();
            script.canMove = false;
            script.vt = new Location(size + 11, column);
            script.newVt = new Location(i, column);
            boxLst.Add(box);
        }
        // The map is saved once the whole column is filled, before any box has moved.
        UpdateMap();
        // Boxes are released 0.11 s apart, lowest target first.
        for (int i = 0; i < boxLst.Count; i++)
        {
            boxLst[i].GetComponent<MoveBox>().canMove = true;
            StartCoroutine(boxLst[i].GetComponent<MoveBox>().WaitForMove());
            yield return new WaitForSeconds(0.11f);
        }
        yield return null;
    }
    /// <summary>
    /// True when the cell vt and every cell above it in its column are Space; vt.x is the starting
    /// row and vt.y the column.
    /// </summary>
    private bool CheckUpSpace(Location vt)
    {
        for (int i = vt.x; i < BoxMatrix.GetLength(1); i++)
        {
            if (BoxMatrix[i, vt.y] != BoxColor.Space)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// True when the bottom cell of this column and of every column to its right is Space.
    /// </summary>
    private bool CheckRightSpace(int column)
    {
        for (int i = column; i < BoxMatrix.GetLength(0); i++)
        {
            if (BoxMatrix[0, i] != BoxColor.Space)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Redraws the whole board from BoxMatrix: returns all boxes and tiles to their pools, then
    /// spawns a tile and, for non-Space cells, a box.
    /// </summary>
    public void Display()
    {
        isPause = false;
        BoxPool.Pool.DespawnAll();
        BackPool.Pool.DespawnAll();
        // Uses the same layout math as SpawnNewBox: x grows with the column j and y with the row
        // i, so row 0 is drawn lowest, offset down by bot.
        float scale = 10f / size;
        float FirstBoxPos = (fPos / 9f) * 10f / size * (size - 1);
        for (int i = 0; i < BoxMatrix.GetLength(0); i++)
        {
            for (int j = 0; j < BoxMatrix.GetLength(1); j++)
            {
                Transform back;
                if ((i + j) % 2 == 0)
                {
                    back = BackPool.Pool.Spawn(back0);
                }
                else
                {
                    back = BackPool.Pool.Spawn(back1);
                }
                back.position = new Vector3(FirstBoxPos + kc * scale * j, FirstBoxPos - bot + kc * scale * i, 0);
                // Tiles are drawn at 0.87 of scale and boxes at 1.1, so each box is larger than
                // the tile beneath it.
                back.localScale = new Vector3(scale * 0.87f, scale * 0.87f, 0);
                if (BoxMatrix[i, j] != BoxColor.Space)
                {
                    Transform box = BoxPool.Pool.Spawn(Box[(int)BoxMatrix[i, j]]);
                    box.position = new Vector3(FirstBoxPos + kc * scale * j, FirstBoxPos - bot + kc * scale * i, 0);
                    box.localScale = new Vector3(scale * 1.1f, scale * 1.1f, 0);
                    // A box whose vt equals its newVt is at rest in its cell.
                    box.GetComponent<MoveBox>().vt = new Location(i, j);
                    box.GetComponent<MoveBox>().newVt = new Location(i, j);
                    if (gameMode == GameMode.Survival && BoxMatrix[i,j] == BoxColor.Stone)
                    {
                        // ListStone is indexed [column][n], where n counts a column's stones from
                        // the bottom, as UpdateStone builds it. The row is used as n here, so the
                        // lookup lines up while a column's stones fill its lowest rows.
                        box.GetComponent<ControlStoneBox>().value = SurvivalGameManager.instance.ListStone[j][i];
                        box.GetComponentInChildren<Text>().text = box.GetComponent<ControlStoneBox>().value.ToString();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Copies BoxMatrix into the active mode's saved map and persists it with SetMap; in Survival,
    /// the stone values are saved too.
    /// </summary>
    public void UpdateMap()
    {
        for (int i = 0; i < BoxMatrix.GetLength(0); i++)
        {
            for (int j = 0; j < BoxMatrix.GetLength(1); j++)
            {
                switch(gameMode)
                {
                    case GameMode.Casual:
                        CasualGameManager.instance.map[i][j] = BoxMatrix[i, j];
                        break;
                    case GameMode.Classic:
                        ClassicGameManager.instance.map[i][j] = BoxMatrix[i, j];
                        break;
                    case GameMode.Survival:
                        SurvivalGameManager.instance.map[i][j] = BoxMatrix[i, j];
                        break;
                }
            }
        }
        switch(gameMode)
        {
            case GameMode.Casual:
                CasualGameManager.instance.SetMap();
                break;
            case GameMode.Classic:
                ClassicGameManager.instance.SetMap();
                break;
            case GameMode.Survival:
                SurvivalGameManager.instance.SetMap();
                break;
        }
        if (gameMode == GameMode.Survival)
        {
            UpdateStone();
        }
    }
    /// <summary>
    /// Grows BreakField into the connected same-colour group around its entries in matrix. Each
    /// pass expands only the cells present when the pass began, and passes repeat until one adds
    /// nothing. Example: from seed (0,0), with the same colour at (0,1) and (1,1), pass 1 adds
    /// (0,1), pass 2 adds (1,1), and pass 3 adds nothing and stops. An empty BreakField makes the
    /// loop exit at once.
    /// </summary>
    public void FindBox(BoxColor[,] matrix)
    {
        List<Location> snapshot = new List<Location>();
        // Cells are only ever appended, so a list unchanged by a pass means the group is complete.
        while (!CheckList(snapshot, BreakField))
        {
            snapshot.Clear();
            foreach (Location i in BreakField)
            {
                snapshot.Add(i);
            }
            int countAtPassStart = BreakField.Count;
            for (int j = 0; j < countAtPassStart; j++)
            {
                Location left = new Location(BreakField[j].x - 1, BreakField[j].y);
                Location right = new Location(BreakField[j].x + 1, BreakField[j].y);
                Location up = new Location(BreakField[j].x, BreakField[j].y + 1);
                Location down = new Location(BreakField[j].x, BreakField[j].y - 1);
                // Each neighbour is added only when it lies on the board, has the same colour as
                // the cell being expanded, and is not already listed.
                if (BreakField[j].x != matrix.GetLength(0) - 1 && matrix[BreakField[j].x, BreakField[j].y] == matrix[right.x, right.y] && CheckLocation(right))
                {
                    BreakField.Add(right);
                }
                if (BreakField[j].x != 0 && matrix[BreakField[j].x, BreakField[j].y] == matrix[left.x, left.y] && CheckLocation(left))
                {
                    BreakField.Add(left);
                }
                if (BreakField[j].y != 0 && matrix[BreakField[j].x, BreakField[j].y] == matrix[down.x, down.y] && CheckLocation(down))
                {
                    BreakField.Add(down);
                }
                if (BreakField[j].y != matrix.GetLength(1) - 1 && matrix[BreakField[j].x, BreakField[j].y] == matrix[up.x, up.y] && CheckLocation(up))
                {
                    BreakField.Add(up);
                }
            }
        }
    }
    /// <summary>
    /// True when both lists hold equal Locations in the same order; the same cells in a different
    /// order count as different.
    /// </summary>
    bool CheckList(List<Location> l1, List<Location> l2)
    {
        if (l1.Count != l2.Count)
        {
            return false;
        }
        for (int i = 0; i < l1.Count; i++)
        {
            if (l1[i] != l2[i])
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// True when vt is not yet in BreakField. It is a linear scan, so each test on a group of n
    /// cells costs O(n).
    /// </summary>
    private bool CheckLocation(Location vt)
    {
        foreach (Location i in BreakField)
        {
            if (i == vt)
            {
                return false;
            }
        }
        return true;
    }
    private void OnBreak()
    {
        StartCoroutine(DespawnBox());
    }
    /// <summary>
    /// Ends a round. Casual and Classic count the leftover bonus and mark the saved board as empty;
    /// Survival turns the board to stone and refills it.
    /// </summary>
    private void OnLost()
    {
        switch(gameMode)
        {
            case GameMode.Casual:
            case GameMode.Classic:
                // CountBonusScore runs at once up to its first wait, which shows the bonus and
                // coin texts, and keeps clearing the in-memory board afterwards; the saved map
                // only gets the empty marker.
                StartCoroutine(CountBonusScore());
                UIIngame.instance.ChangeMode((int)IngameMode.Lost);
                if (gameMode == GameMode.Casual)
                {
                    CasualGameManager.instance.map[0][0] = BoxColor.Space;
                    CasualGameManager.instance.SetMap();
                }
                else
                {
                    ClassicGameManager.instance.map[0][0] = BoxColor.Space;
                    ClassicGameManager.instance.SetMap();
                }
                break;
            case GameMode.Survival:
                // Every stone already on the board gains 1 first. The next loop then turns each
                // coloured cell into a new stone of value 1; running the loops in this order keeps
                // the new stones from being incremented too.
                float scale = 10f / size;
                float FirstBoxPos = (fPos / 9f) * 10f / size * (size - 1);
                for (int i = 0; i < BoxMatrix.GetLength(0); i++)
                {
                    for (int j = 0; j < BoxMatrix.GetLength(1); j++)
                    {
                        if (BoxMatrix[i,j] == BoxColor.Stone)
                        {
                            for (int k = 0; k < BoxPool.Pool.transform.childCount; k++)
                            {
                                Transform box = BoxPool.Pool.transform.GetChild(k);
                                if (box.GetComponent<MoveBox>().vt == new Location(i,j) && box.gameObject.activeInHierarchy)
                                {
                                    box.GetComponent<ControlStoneBox>().value += 1;
                                    box.GetComponentInChildren<Text>().text = box.GetComponent<ControlStoneBox>().value.ToString();
                                }
                            }
                        }
                    }
                }
                for (int i = 0; i < BoxMatrix.GetLength(0); i ++)
                {
                    for (int j = 0; j < BoxMatrix.GetLength(1); j ++)
                    {
                        if (BoxMatrix[i, j] != BoxColor.Space && BoxMatrix[i, j] != BoxColor.Stone)
                        {
                            BoxMatrix[i, j] = BoxColor.Stone;
                            for (int k = 0; k < BoxPool.Pool.transform.childCount; k ++)
                            {
                                Transform box = BoxPool.Pool.transform.GetChild(k);
                                if (box.GetComponent<MoveBox>().vt == new Location(i,j) && box.gameObject.activeInHierarchy)
                                {
                                    // The coloured box is replaced by a stone box at the same
                                    // position and cell, so vt and newVt are copied over and the
                                    // old box returns to the pool.
                                    Transform stone = BoxPool.Pool.Spawn(Box[(int)BoxColor.Stone]);
                                    stone.position = new Vector3(FirstBoxPos + kc * scale * j, FirstBoxPos - bot + kc * scale * i, 0);
                                    stone.localScale = new Vector3(1.1f * scale, 1.1f * scale, 1);
                                    stone.GetComponent<MoveBox>().newVt = stone.GetComponent<MoveBox>().vt = box.GetComponent<MoveBox>().vt;
                                    stone.GetComponent<ControlStoneBox>().value = 1;
                                    stone.GetComponentInChildren<Text>().text = stone.GetComponent<ControlStoneBox>().value.ToString();
                                    BoxPool.Pool.Despawn(box);
                                }
                            }
                        }
                    }
                }
                // The refill runs after the stone conversion, so only the rows above the stones
                // are filled.
                StartCoroutine(CreateNextMapForSurvival());
                break;
        }
    }
    /// <summary>
    /// Starts SpawnNewBox for every column; each fills its column's empty rows before its first
    /// yield, so the board is full before the 1 s wait. If the board still has no pair, the game is
    /// over: the best is updated, the score is reset, and [0,0] is set to Space so the saved board
    /// reads as empty. The map is saved either way.
    /// </summary>
    IEnumerator CreateNextMapForSurvival()
    {
        for (int i = 0; i < BoxMatrix.GetLength(0); i++)
        {
            StartCoroutine(SpawnNewBox(i));
        }
        yield return new WaitForSeconds(1f);
        if (CheckLost())
        {
            UIIngame.instance.ChangeMode((int)IngameMode.GameOver);
            SpawnAudio(gameOver);
            SetBest();
            score = 0;
            SetScore();
            BoxMatrix[0, 0] = BoxColor.Space;
        }
        UpdateMap();
    }
    /// <summary>
    /// Plays clip on a pooled audio object; nothing here returns the object to its pool.
    /// </summary>
    public void SpawnAudio(AudioClip clip)
    {
        Transform sound = SoundPool.soundPool.Spawn(Audio);
        sound.GetComponent<AudioSource>().clip = clip;
        sound.GetComponent<AudioSource>().Play();
    }
    /// <summary>
    /// True only when every cell is Space.
    /// </summary>
    private bool CheckGameOver()
    {
        for (int i = 0; i < BoxMatrix.GetLength(0); i++)
        {
            for (int j = 0; j < BoxMatrix.GetLength(1); j++)
            {
                if (BoxMatrix[i, j] != BoxColor.Space)
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Shows the high-score image when the score beats the mode's stored best (a tie does not), and
    /// in that case stores and persists the new best.
    /// </summary>
    private void SetBest()
    {
        switch (gameMode)
        {
            case GameMode.Casual:
                UIIngame.instance.ShowHighScoreImage(score > CasualGameManager.instance.GetBest());
                if (score > CasualGameManager.instance.GetBest())
                {
                    best = score;
                    CasualGameManager.instance.best = score;
                    CasualGameManager.instance.SetBest();
                }
                break;
            case GameMode.Classic:
                UIIngame.instance.ShowHighScoreImage(score > ClassicGameManager.instance.GetBest());
                if (score > ClassicGameManager.instance.GetBest())
                {
                    best = score;
                    ClassicGameManager.instance.best = score;
                    ClassicGameManager.instance.SetBest();
                }
                break;
            case GameMode.Survival:
                UIIngame.instance.ShowHighScoreImage(score > SurvivalGameManager.instance.GetBest());
                if (score > SurvivalGameManager.instance.GetBest())
                {
                    best = score;
                    SurvivalGameManager.instance.best = score;
                    SurvivalGameManager.instance.SetBest();
                }
                break;
        }
    }
    /// <summary>
    /// Pushes score into the active mode's manager, persists it, and starts the matching UI's score
    /// display.
    /// </summary>
    public void SetScore()
    {
        switch (gameMode)
        {
            case GameMode.Casual:
                CasualGameManager.instance.score = score;
                CasualGameManager.instance.SetScore();
                StartCoroutine(UICasual.instance.DisplayScore());
                break;
            case GameMode.Classic:
                ClassicGameManager.instance.score = score;
                ClassicGameManager.instance.SetScore();
                StartCoroutine(UIClassicAndSurvival.instance.DisplayScore());
                break;
            case GameMode.Survival:
                SurvivalGameManager.instance.score = score;
                SurvivalGameManager.instance.SetScore();
                StartCoroutine(UIClassicAndSurvival.instance.DisplayScore());
                break;
        }
    }
    /// <summary>
    /// Rebuilds ListStone with one list per column, indexed here by i. Each list holds the values
    /// of that column's stones from the bottom up, read from the active box at each stone cell, and
    /// the result is then persisted.
    /// </summary>
    private void UpdateStone()
    {
        SurvivalGameManager.instance.ListStone.Clear();
        for (int i = 0; i < BoxMatrix.GetLength(0); i ++)
        {
            SurvivalGameManager.instance.ListStone.Add(new List<int>());
            for (int j = 0; j < BoxMatrix.GetLength(1); j ++)
            {
                if (BoxMatrix[j, i] == BoxColor.Stone)
                {
                    for (int k = 0; k < BoxPool.Pool.transform.childCount; k ++)
                    {
                        Transform box = BoxPool.Pool.transform.GetChild(k);
                        if (box.GetComponent<MoveBox>().vt == new Location(j,i) && box.gameObject.activeInHierarchy)
                        {
                            SurvivalGameManager.instance.ListStone[i].Add(box.GetComponent<ControlStoneBox>().value);
                        }
                    }
                }
            }
        }
        SurvivalGameManager.instance.SetListStone();
    }
    /// <summary>
    /// Starts from a bonus of 2000 and clears the remaining boxes column by column, each column
    /// from its top box down. Each box costs 40 more than the one before, starting at 20, so n
    /// boxes cost 20n². For example, 6 boxes cost 720, leaving 1280 to add.
    /// </summary>
    IEnumerator CountBonusScore()
    {
        int bonusScore = 2000;
        int scoreForThisBox = 20;
        // The coin reward from CountCoin is shown here, before it is known whether the level is
        // won.
        UIIngame.instance.DisplayBonusText(bonusScore);
        UIIngame.instance.DisplayCoinWinLevel(CountCoin());
        yield return new WaitForSeconds(0.28f);
        for (int i = 0; i < BoxMatrix.GetLength(1); i++)
        {
            int j = 0;
            // Finds the height of column i by scanning rows upward until a Space or the top.
            while (j != size && BoxMatrix[j, i] != BoxColor.Space) { j++; }
            // j now indexes the column's top box, or is -1 for an empty column, which skips the
            // column.
            j--;
            for (int k = j; k >= 0; k--)
            {
                for (int l = 0; l < BoxPool.Pool.transform.childCount; l++)
                {
                    // While bonus remains, boxes are removed one at a time with a 0.7 s pause.
                    // After that, the rest are removed without a pause and the bonus stays at 0.
                    if (bonusScore > 0)
                    {
                        Transform box = BoxPool.Pool.transform.GetChild(l);
                        MoveBox mb = box.GetComponent<MoveBox>();
                        SpriteRenderer sr = box.GetComponent<SpriteRenderer>();
                        if (mb.vt == new Location(k,i) && box.gameObject.activeInHierarchy)
                        {
                            SpawnEffect(box.position, BoxMatrix[k, i]);
                            SpawnAudio(breaker);
                            bonusScore -= scoreForThisBox;
                            BoxPool.Pool.Despawn(box);
                            BoxMatrix[mb.vt.x, mb.vt.y] = BoxColor.Space;
                            scoreForThisBox += 40;
                            UIIngame.instance.DisplayBonusText(bonusScore);
                            yield return new WaitForSeconds(0.7f);
                        }
                    }
                    else
                    {
                        Transform box = BoxPool.Pool.transform.GetChild(l);
                        MoveBox mb = box.GetComponent<MoveBox>();
                        if (mb.vt == new Location(k,i) && box.gameObject.activeInHierarchy)
                        {
                            SpawnEffect(box.position, BoxMatrix[k, i]);
                            BoxPool.Pool.Despawn(box);
                            BoxMatrix[mb.vt.x, mb.vt.y] = BoxColor.Space;
                        }
                        bonusScore = 0;
                        UIIngame.instance.DisplayBonusText(bonusScore);
                    }
                }
            }
        }
        SpawnAudio(breaker);
        yield return new WaitForSeconds(0.7f);
        // Whatever bonus is left is added. It never drops below 0: the first 10 boxes use it up
        // exactly, and the ones after them are cleared for nothing.
        score += bonusScore;
        SetScore();
        // In Casual, a score below target ends the round after an interstitial ad, whose callback
        // resets the score and sets the level back to 1. At or above target, the player earns
        // CountCoin coins and the level rises. CreateMap then rolls a new board, since OnLost
        // marked the saved one empty, and keeps the score that SetScore has just saved.
        if (gameMode == GameMode.Casual)
        {
            if (score < target)
            {
                //show ads
                ManagerAds.Ins.ShowInterstitial(() =>
                {
                    UIIngame.instance.ChangeMode((int)IngameMode.GameOver);
                    SpawnAudio(gameOver);
                    SetBest();
                    score = 0;
                    SetScore();
                    CasualGameManager.instance.level = 1;
                    CasualGameManager.instance.SetLevel();
                });
            }
            else
            {
                GameManager.coin += CountCoin();
                GameManager.SetCoin();
                CasualGameManager.instance.level++;
                CasualGameManager.instance.SetLevel();
                target = CountTarget();
                CreateMap();
                UIIngame.instance.ChangeMode((int)IngameMode.Play);
            }
        }
        else
        {
            // Classic ends the game at once, keeping any new best and resetting the score.
            UIIngame.instance.ChangeMode((int)IngameMode.GameOver);
            SpawnAudio(gameOver);
            SetBest();
            score = 0;
            SetScore();
        }
    }
    /// <summary>
    /// Doubles and adds one for each level above 1, which gives 2^level − 1: 1 at level 1, 3 at
    /// level 2, 7 at level 3 and 15 at level 4.
    /// </summary>
    int CountCoin()
    {
        int coin = 1;
        for (int i = 1; i < CasualGameManager.instance.GetLevel(); i ++)
        {
            coin = coin * 2 + 1;
        }
        return coin;
    }
    /// <summary>
    /// Applies the selected item at BreakField[0], which must exist, if its coin price can be paid;
    /// with too few coins the board is left unchanged. The coin display refresh and the isUseItem
    /// reset run either way.
    /// </summary>
    private void OnUseItem()
    {
        switch(ControlItem.instance._item)
        {
            case Item.Break:
                if (GameManager.coin >= ControlItem.instance.coinItemBreak)
                {
                    GameManager.coin -= ControlItem.instance.coinItemBreak;
                    GameManager.SetCoin();
                    // Break queues every coloured cell of the 3x3 square around the tapped cell,
                    // clipped to the board and skipping stones, spaces and cells already queued.
                    // It then breaks them like a normal tap, scoring 5n² for n queued cells.
                    for (int i = System.Math.Max(BreakField[0].x - 1, 0); i <= System.Math.Min(BreakField[0].x + 1, size - 1); i++)
                    {
                        for (int j = System.Math.Max(BreakField[0].y - 1, 0); j <= System.Math.Min(BreakField[0].y + 1, size - 1); j++)
                        {
                           if (BoxMatrix[i,j] != BoxColor.Space && BoxMatrix[i,j] != BoxColor.Stone && CheckLocation(new Location(i,j)))
                            {
                                BreakField.Add(new Location(i,j));
                            }
                        }
                    }
                    OnBreak();
                }
                break;
            case Item.Change1:
                if (GameManager.coin >= ControlItem.instance.coinItemChange1)
                {
                    GameManager.coin -= ControlItem.instance.coinItemChange1;
                    GameManager.SetCoin();
                    BoxColor color = BoxColor.Blue;
                    int countBox = 0;
                    // Change1 tries each colour from 0 to 4 on the tapped cell and measures the
                    // resulting group with FindBox; the largest group wins, and a tie keeps the
                    // earlier colour. countBox starts at 0 and every group holds at least the
                    // seed, so the first trial always replaces the initial Blue.
                    for (int i = 0; i <= 4; i ++)
                    {
                        BoxColor trialColor = (BoxColor)i;
                        BoxMatrix[BreakField[0].x, BreakField[0].y] = trialColor;
                        FindBox(BoxMatrix);
                        if (countBox < BreakField.Count)
                        {
                            countBox = BreakField.Count;
                            color = trialColor;
                        }
                        // BreakField is cut back to the seed after each trial, so the next FindBox
                        // starts from the tapped cell alone.
                        while(BreakField.Count != 1)
                        {
                            BreakField.RemoveAt(1);
                        }
                    }
                    // The winning colour is written, the map is saved, and the board is redrawn;
                    // nothing is broken.
                    BoxMatrix[BreakField[0].x, BreakField[0].y] = color;
                    UpdateMap();
                    Display();
                }
                break;
            case Item.Change9:
                if (GameManager.coin >= ControlItem.instance.coinItemChange9)
                {
                    GameManager.coin -= ControlItem.instance.coinItemChange9;
                    GameManager.SetCoin();
                    BoxColor color = BoxColor.Blue;
                    int countBox = 0;
                    // Change9: same trial as Change1, but recolours the boxes of the 3x3 around the
                    // tapped cell, within the board. The best colour is then applied to them all.
                    for (int i = 0; i <= 4; i++)
                    {
                        BoxColor trialColor = (BoxColor)i;
                        for (int k = System.Math.Max(BreakField[0].x - 1, 0); k <= System.Math.Min(BreakField[0].x + 1, size - 1); k ++)
                        {
                            for (int j = System.Math.Max(BreakField[0].y - 1, 0); j <= System.Math.Min(BreakField[0].y + 1, size - 1); j ++)
                            {
                                // Only Space is skipped, so stones inside the square are
                                // recoloured too.
                                if (BoxMatrix[k,j] != BoxColor.Space)
                                {
                                    BoxMatrix[k,j] = trialColor;
                                }
                            }
                        }
                        FindBox(BoxMatrix);
                        if (countBox < BreakField.Count)
                        {
                            countBox = BreakField.Count;
                            color = trialColor;
                        }
                        while (BreakField.Count != 1)
                        {
                            BreakField.RemoveAt(1);
                        }
                    }
                    // The trials leave the square in the last trial colour, so the winning colour
                    // is written over it again.
                    for (int k = System.Math.Max(BreakField[0].x - 1, 0); k <= System.Math.Min(BreakField[0].x + 1, size - 1); k++)
                    {
                        for (int j = System.Math.Max(BreakField[0].y - 1, 0); j <= System.Math.Min(BreakField[0].y + 1, size - 1); j++)
                        {
                            if (BoxMatrix[k, j] != BoxColor.Space)
                            {
                                BoxMatrix[k, j] = color;
                            }
                        }
                    }
                    UpdateMap();
                    Display();
                }
                break;
        }
        UICasual.instance.DisplayCoin();
        ControlItem.instance.isUseItem = false;
    }
}
