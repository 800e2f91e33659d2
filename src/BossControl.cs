/*
 * Runs a boss enemy on a match board: it places its Spine animation over a rectangle of board
 * cells, tracks and shows its life, and once every attCD calls to cast() either summons a monster
 * onto a tile or applies its attack type to one random eligible tile. Each attack collects
 * candidate tiles from JMFUtils.gm.board and picks one at random. It sets that tile's mustWait,
 * fires a projectile from the skeleton's "MagicPoint" bone, and changes the tile in the
 * projectile's completion callback before clearing mustWait. hurt() lowers life and spawns
 * floating damage numbers that are staggered when hits arrive close together.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine;

public class BossControl : MonoBehaviour
{
    /// <summary>
    /// Chooses which cast routine cast() runs; None matches no case, so such a boss can only
    /// summon.
    /// </summary>
    public enum AttackType
    {
        None,
        Box,
        Frost,
        Fire,
        Poison
    }

    /// <summary>
    /// Maps to Spine animation names in playAnim: Idle is m01, Cast is m02, Hurt is m03 and Die is
    /// m04.
    /// </summary>
    public enum AnimType
    {
        Idle,
        Cast,
        Hurt,
        Die
    }

    /// <summary>
    /// An empty id makes Start skip positioning, animation creation and the life display.
    /// </summary>
    public string bossID = "01";
    /// <summary>
    /// Measured in board cells from the top-left corner; Start converts its centre to a world
    /// position.
    /// </summary>
    public Rect pos;
    public float animScale;
    /// <summary>
    /// Maximum life and the denominator of the life bar fraction; curLife holds what remains.
    /// </summary>
    public EncryptValue bossLife = new EncryptValue(0);
    public EncryptValue curLife = new EncryptValue(0);
    public AttackType attackType;
    /// <summary>
    /// Percent chance, compared with a roll in [0, 100), that an acting cast() tries a summon
    /// instead of the regular attack.
    /// </summary>
    public float monsterRate;
    public int maxMonsters;
    /// <summary>
    /// How many cast() calls make up one cycle; the call that brings curCD to zero or below acts.
    /// </summary>
    public int attCD;

    /// <summary>
    /// Raised while an acting cast() runs and lowered before it returns; the tile changes
    /// themselves finish later in animation callbacks.
    /// </summary>
    public bool casting;
    public GameObject summonPrefab;

    private Slider lifebar;
    private SkeletonAnimation anim;
    private bool deadPlayed;
    private int monsterCasted;
    private int curCD;
    /// <summary>
    /// Hidden template that hurt() clones for each damage number; the template itself is never
    /// animated.
    /// </summary>
    private GameObject txtHurt;
    /// <summary>
    /// Realtime point until which new damage numbers are delayed, so rapid hits do not overlap.
    /// </summary>
    private float lastHurtTime;

    void Awake()
    {
        lifebar = transform.FindChild("Life").GetComponent<Slider>();
        txtHurt = transform.FindChild("txtHurt").gameObject;
        txtHurt.GetComponent<Text>().text = string.Empty;
        // A zero-duration fade makes the template transparent at once, so each clone starts
        // invisible and fades in.
        LeanTween.textAlpha(txtHurt.GetComponent<RectTransform>(), 0, 0);
    }

    void Start()
    {
        if (bossID != string.Empty)
        {
            curCD = attCD;
            // Cell offset from the board centre times cell size, e.g. boardWidth 9, pos.x 3,
            // pos.width 3 gives 3 - 4.5 + 1.5 = 0, horizontally centred.
            Vector3 ctr = new Vector3(pos.x - JMFUtils.gm.boardWidth / 2f + pos.width / 2f, pos.y - JMFUtils.gm.boardHeight / 2f + pos.height / 2f, 0) * JMFUtils.gm.size;
            // Board rows count downward, while world y grows upward.
            ctr.y *= -1;
            ctr = Camera.main.transform.TransformPoint(ctr);
            Transform mCanvas = GameObject.Find("MainCanvas").transform;
            Transform boardCtn = mCanvas.transform.Find("BoardContainer");
            Vector3 offSet = boardCtn.transform.TransformPoint(Vector3.zero);
            // Only the BoardContainer's world y is added; z stays at the boss's own depth.
            ctr = new Vector3(ctr.x, ctr.y + offSet.y, transform.position.z);

            transform.position = ctr;
            anim = SpineUtil.CreateMonster(bossID, transform, animScale, "Boss", 0);

            playAnim(AnimType.Idle);
            updateLife();
        }

    }

    public void hurt(int val)
    {
        // Damage is clamped to remaining life, so life stops at zero; zero, negative damage or an
        // already empty life shows nothing.
        val = Mathf.Min(val, curLife.value);
        if (val <= 0)
            return;

        // Each hit gets its own clone so several numbers can float at once.
        GameObject hurtText = Instantiate(txtHurt) as GameObject;        
        hurtText.transform.SetParent(txtHurt.transform.parent, false);
        hurtText.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

        float delaytime = 0;
        // Positive when an earlier number is still inside its 0.1 s slot. Example: hit at 10.00
        // sets 10.10; hit at 10.05 waits 0.05 and sets 10.30; hit at 10.06 waits 0.24 and sets
        // 10.50.
        float tmpD = lastHurtTime - Time.realtimeSinceStartup;
        if (tmpD > 0)
        {
            delaytime += tmpD;       
            lastHurtTime += 0.2f;
        }
        else
        {
            lastHurtTime = Time.realtimeSinceStartup + 0.1f;
        }

        curLife.change(-val);

        // Random horizontal jitter keeps numbers from stacking on one column.
        hurtText.transform.localPosition = new Vector3(Random.Range(-30f, 30f), 0);
        hurtText.GetComponent<Text>().text = "-" + val.ToString();
        LeanTween.textAlpha(hurtText.GetComponent<RectTransform>(), 1, 0.2f);
        LeanTween.moveLocal(hurtText.gameObject, new Vector3(hurtText.transform.localPosition.x, 150, 0), 1.5f).setDelay(delaytime);
        // The pop from 0.2 to full scale starts at once, while the rise and the fade-out honour
        // the stagger delay.
        LeanTween.scale(hurtText.gameObject, new Vector3(1, 1, 1), 1).setEase(LeanTweenType.easeOutElastic);
        // The fade starts after the 1.5 s rise, and the clone is destroyed when the fade ends.
        LeanTween.textAlpha(hurtText.GetComponent<RectTransform>(), 0, 0.2f).setDelay(delaytime+1.5f).setOnComplete(()=>{
            Destroy(hurtText);
        });
        updateLife();
    }

    public void playAnim(AnimType type)
    {
        switch (type)
        {
            case AnimType.Idle:
                // Clearing tracks drops any queued animation so idle replaces it at once.
                anim.state.ClearTracks();
                anim.state.SetAnimation(0, "m01", true);
                break;
            case AnimType.Cast:
                // Skipped while m02 is already current or the boss is dead, so repeated casts
                // neither restart it nor spawn extra summon effects.
                if (anim.AnimationName != "m02" && !isDead())
                {
                    if (summonPrefab != null)
                    {
                        GameObject tmp = Instantiate(summonPrefab) as GameObject;
                        tmp.transform.SetParent(transform);
                        tmp.transform.localPosition = Vector3.zero;
                        // The effect is parented to the boss and scaled by the level's panel scale
                        // so it matches the board's size.
                        tmp.transform.localScale = new Vector3(JMFUtils.wc.lwc.panelScale, JMFUtils.wc.lwc.panelScale, 1);
                    }

                    anim.state.SetAnimation(0, "m02", false);
                    // Queues idle looping on the same track after a delay of 1, so the cast plays
                    // once and falls back to idle.
                    anim.state.AddAnimation(0, "m01", true, 1);
                }
                break;
            case AnimType.Hurt:
                if (anim.AnimationName != "m03" && !isDead())
                {
                    JMFUtils.gm.audioScript.bossHitFx.play();
                    anim.state.SetAnimation(0, "m03", false);
                    anim.state.AddAnimation(0, "m01", true, 1);
                }
                break;
            case AnimType.Die:
                // deadPlayed makes the death sound and animation play at most once; it also makes
                // isDead true from then on.
                if (!deadPlayed)
                {
                    JMFUtils.gm.audioScript.bossDieFx.play();
                    deadPlayed = true;
                    anim.state.ClearTracks();
                    anim.state.SetAnimation(0, "m04", false);
                }
                break;
        }

        // Runs for every type, even when the case above did nothing, resetting slots and bones
        // before the new pose applies.
        anim.skeleton.SetSlotsToSetupPose();
        anim.skeleton.SetBonesToSetupPose();
    }

    private void updateLife()
    {
        // Multiplying by 1f forces float division, e.g. 250 of 1000 gives 0.25 rather than integer
        // 0.
        lifebar.value = 1f * curLife.value / bossLife.value;
        lifebar.GetComponentInChildren<Text>().text = curLife.value.ToString();
    }

    public bool isDead()
    {
        // Life at zero already counts as dead before the Die animation has been played.
        return deadPlayed || curLife.value <= 0;
    }

    public void cast()
    {
        if (isDead())
            return;

        // Cooldown countdown: with attCD 3, the first two calls after a reset return here and the
        // third acts and reloads curCD.
        curCD--;
        if (curCD > 0)
            return;

        curCD = attCD;

        casting = true;

        if (monsterRate > 0)
        {
            // Summons stop once maxMonsters have been counted, and later cycles go straight to the
            // regular attack.
            if (monsterCasted < maxMonsters)
            {
                float rnd = Random.Range(0f, 100f);
                if (rnd < monsterRate)
                {
                    // When the roll hits, the regular attack is skipped for this cycle even if no
                    // tile could take a monster.
                    if (castMonster())
                    {
                        JMFUtils.gm.audioScript.bossSummonFx.play();
                        playAnim(AnimType.Cast);
                    }
                    casting = false;
                    return;
                }
            }
        }

        // The sound and Cast animation play only when a routine found a target.
        bool success = false;
        switch (attackType)
        {
            case AttackType.Box:
                success = castBox();
                break;
            case AttackType.Fire:
                success = castFire();
                break;
            case AttackType.Frost:
                success = castFrost();
                break;
            case AttackType.Poison:
                success = castPoison();
                break;
            default:
                break;
        }

        if (success)
        {
            JMFUtils.gm.audioScript.bossCastFx.play();
            playAnim(AnimType.Cast);
        }

        casting = false;
    }

    /// <summary>
    /// Targets filled tiles whose default panel is a BasicPanel and which carry no front panel. The
    /// projectile starts after 0.6 s. On impact it picks a monster definition, starts the appear
    /// animation and places the front panel 0.5 s later. Returns false with no state changed when
    /// no tile qualifies.
    /// </summary>
    private bool castMonster()
    {
        // Index into gm.frontPanelTypes for the monster panel; MaxMonsterStrength bounds the
        // random strength.
        int MonsterTypeIndex = 7;
        int MaxMonsterStrength = 5;

        GamePanelScript panel = FindObjectOfType<GamePanelScript>();
        if (panel == null)
            return false;

        List<Board> lstCanEffect = new List<Board>();

        Board board;
        Board[,] boards = JMFUtils.gm.board;
        int x, x_max=boards.GetLength(0);
        int y, y_max=boards.GetLength(1);
        for (x = 0; x < x_max; x++)
        {
            for (y = 0; y < y_max; y++)
            {
                board = boards[x, y];
                if (board.isFilled && board.defaultPanel.pndDef is BasicPanel && board.frontPanel == null)
                {                    
                    lstCanEffect.Add(board);
                }
            }
        }

        int targetCount = lstCanEffect.Count;
        if (targetCount <= 0)
        {
            Debug.Log("没找到可作用的目标");
            return false;//1.没找到可作用的目标
        }

        int rnd = Random.Range(0, targetCount);
        // Integer Random.Range excludes the upper bound, so with MaxMonsterStrength 5 strength is
        // 1 or 2.
        int strength = Random.Range(1, MaxMonsterStrength - 1);

        Board effBoard = lstCanEffect[rnd];
        // mustWait is held from selection until the monster is placed, so the board can wait for
        // this tile while the animation plays.
        effBoard.mustWait = true;

        // Counted at selection time, and it also drives the monster definition index below; only
        // summons count against maxMonsters.
        monsterCasted++;

        Bone boltPoint = anim.skeleton.FindBone("MagicPoint");
        Vector3 magicPoint = new Vector3(boltPoint.worldX, boltPoint.worldY, transform.position.z);
        // Bone world coordinates are in the skeleton's local space, so they are converted through
        // the boss transform to world space.
        magicPoint = transform.TransformPoint(magicPoint);

        Vector3 toPoint = new Vector3(effBoard.position.x, effBoard.position.y, transform.position.z);

        LeanTween.delayedCall(0.6f, () =>
        {
            JMFUtils.gm.animScript.bossShootAnim(magicPoint, toPoint, 10, false, ()=>
            {
                // Read when the projectile lands and wraps to 0 past the end of MonsterDefs; e.g.
                // with 3 definitions the first summon uses 1, the second 2 and the third 0.
                int panelIdx = monsterCasted;
                if (panelIdx >= panel.MonsterDefs.Length)
                    panelIdx = 0;
                panel.SetMonsterDef(effBoard.arrayRef[0], effBoard.arrayRef[1], panelIdx);

                // The panel is placed 0.5 s later, after the appear animation starts; mustWait is
                // cleared only once it is placed.
                LeanTween.delayedCall(0.5f, () => { 
                    if (effBoard.frontPanel == null)
                    {
                        effBoard.frontPanel = new BoardPanel(JMFUtils.gm.frontPanelTypes[MonsterTypeIndex], strength, effBoard);
                        effBoard.frontPanel.initPanel();
                    }
                    else
                    {
                        // A front panel may have appeared while the shot was in flight; it is
                        // converted to the monster type instead of being replaced.
                        effBoard.frontPanel.setType(JMFUtils.gm.frontPanelTypes[MonsterTypeIndex], strength, true);
                    }
                    effBoard.mustWait = false;
                });
                JMFUtils.gm.animScript.doAnim(animType.MONSTERAPEAR, effBoard.arrayRef);
            });
        }); 

        return true;
    }

    /// <summary>
    /// Eligible tiles are filled, have a non-empty default panel, and hold either no front panel or
    /// a BoxPanel with durability below 2. The chosen tile gets a box front panel when the
    /// projectile lands.
    /// </summary>
    private bool castBox()
    {
        int BoxTypeIndex = 6;

        List<Board> lstCanEffect = new List<Board>();
        List<int> lstStrength = new List<int>();

        int intensity = 0;

        Board board;
        Board[,] boards = JMFUtils.gm.board;
        int x, x_max = boards.GetLength(0);
        int y, y_max = boards.GetLength(1);
        for (x = 0; x < x_max; x++)
        {
            for (y = 0; y < y_max; y++)
            {
                board = boards[x, y];
                if (board.defaultPanel.pndDef is EmptyPanel || !board.isFilled)
                    continue;

                // Upgrade strength is durability + 1 with a floor of 1: durability 0 becomes 1 and
                // durability 1 becomes 2.
                if (board.frontPanel != null && board.frontPanel.pndDef is BoxPanel && board.frontPanel.durability < 2)
                {
                    intensity = Mathf.Max(1, board.frontPanel.durability + 1);
                }

                // An empty tile gets strength 0; any other front panel, or a box already at 2 or
                // more, is not a target.
                if (board.frontPanel == null || intensity > 0)
                {
                    lstCanEffect.Add(board);
                    lstStrength.Add(intensity);
                }
                // Reset per tile so one tile's value never reaches the next.
                intensity = 0;
            }
        }

        int targetCount = lstCanEffect.Count;
        if (targetCount <= 0)
        {
            Debug.Log("没找到可作用的目标");
            return false;//1.没找到可作用的目标
        }

        // rnd indexes both parallel lists, keeping the tile and its strength matched.
        int rnd = Random.Range(0, targetCount);
        Board effBoard = lstCanEffect[rnd];
        effBoard.mustWait = true;

        Bone boltPoint = anim.skeleton.FindBone("MagicPoint");
        Vector3 magicPoint = new Vector3(boltPoint.worldX, boltPoint.worldY, transform.position.z);
        magicPoint = transform.TransformPoint(magicPoint);

        Vector3 toPoint = new Vector3(effBoard.position.x, effBoard.position.y, transform.position.z);
        JMFUtils.gm.animScript.doShootAnim(magicPoint, toPoint, 0, true, ()=>
        {
            if (effBoard.frontPanel == null)
            {
                effBoard.frontPanel = new BoardPanel(JMFUtils.gm.frontPanelTypes[BoxTypeIndex], lstStrength[rnd], lstCanEffect[rnd]);
            }
            // Runs after creation as well, so a new panel and an existing box both end with the
            // box type and the precomputed strength.
            effBoard.frontPanel.setType(JMFUtils.gm.frontPanelTypes[BoxTypeIndex], lstStrength[rnd], true);
            JMFUtils.gm.animScript.doAnim(animType.CONVERTSPEC, effBoard.arrayRef);
            effBoard.mustWait = false;
        });

        return true;
    }

    /// <summary>
    /// Same selection and impact as castBox but with FrostPanel on the front layer and
    /// frontPanelTypes index 1.
    /// </summary>
    private bool castFrost()
    {
        int FrostTypeIndex = 1;

        List<Board> lstCanEffect = new List<Board>();
        List<int> lstStrength = new List<int>();

        int intensity = 0;


        Board board;
        Board[,] boards = JMFUtils.gm.board;
        int x, x_max = boards.GetLength(0);
        int y, y_max = boards.GetLength(1);
        for (x = 0; x < x_max; x++)
        {
            for (y = 0; y < y_max; y++)
            {
                board = boards[x, y];
                if (board.defaultPanel.pndDef is EmptyPanel
                    || !board.isFilled)
                    continue;//1.无底板或2.未生成完成

                if (board.frontPanel != null && board.frontPanel.pndDef is FrostPanel && board.frontPanel.durability < 2)
                {
                    intensity = Mathf.Max(1, board.frontPanel.durability + 1);
                }

                if (board.frontPanel == null || intensity > 0)
                {
                    lstCanEffect.Add(board);
                    lstStrength.Add(intensity);
                }
                intensity = 0;
            }
        }

        int targetCount = lstCanEffect.Count;
        if (targetCount <= 0)
        {
            Debug.Log("没找到可作用的目标");
            return false;//1.没找到可作用的目标
        }

        int rnd = Random.Range(0, targetCount);
        Board effBoard = lstCanEffect[rnd];
        effBoard.mustWait = true;

        Bone boltPoint = anim.skeleton.FindBone("MagicPoint");
        Vector3 magicPoint = new Vector3(boltPoint.worldX, boltPoint.worldY, transform.position.z);
        magicPoint = transform.TransformPoint(magicPoint);

        Vector3 toPoint = new Vector3(effBoard.position.x, effBoard.position.y, transform.position.z);     
        JMFUtils.gm.animScript.doShootAnim(magicPoint, toPoint, 0, true, ()=>
        {
            if (effBoard.frontPanel == null)
            {
                effBoard.frontPanel = new BoardPanel(JMFUtils.gm.frontPanelTypes[FrostTypeIndex], lstStrength[rnd], effBoard);
            }
            effBoard.frontPanel.setType(JMFUtils.gm.frontPanelTypes[FrostTypeIndex], lstStrength[rnd], true);
            JMFUtils.gm.animScript.doAnim(animType.CONVERTSPEC, effBoard.arrayRef);
            effBoard.mustWait = false;          
        });

        return true;
    }

    /// <summary>
    /// Works on the back layer with FirePanel and backPanelTypes index 3. Unlike the front-layer
    /// attacks it does not require the tile to be filled.
    /// </summary>
    private bool castFire()
    {
        int FireTypeIndex = 3;

        List<Board> lstCanEffect = new List<Board>();
        List<int> lstStrength = new List<int>();

        int intensity = 0;


        Board board;
        Board[,] boards = JMFUtils.gm.board;
        int x, x_max = boards.GetLength(0);
        int y, y_max = boards.GetLength(1);
        for (x = 0; x < x_max; x++)
        {
            for (y = 0; y < y_max; y++)
            {
                board = boards[x, y];
                if (board.defaultPanel.pndDef is EmptyPanel)
                    continue;//1.无底板

                if (board.backPanel != null && board.backPanel.pndDef is FirePanel && board.backPanel.durability < 2)
                {
                    intensity = Mathf.Max(1, board.backPanel.durability + 1);
                }

                if (board.backPanel == null || intensity > 0)
                {
                    lstCanEffect.Add(board);
                    lstStrength.Add(intensity);
                }
                intensity = 0;
            }
        }

        int targetCount = lstCanEffect.Count;
        if (targetCount <= 0)
        {
            Debug.Log("没找到可作用的目标");
            return false;//1.没找到可作用的目标
        }

        int rnd = Random.Range(0, targetCount);
        Board effBoard = lstCanEffect[rnd];
        effBoard.mustWait = true;

        Bone boltPoint = anim.skeleton.FindBone("MagicPoint");
        Vector3 magicPoint = new Vector3(boltPoint.worldX, boltPoint.worldY, transform.position.z);
        magicPoint = transform.TransformPoint(magicPoint);

        Vector3 toPoint = new Vector3(effBoard.position.x, effBoard.position.y, transform.position.z);
        JMFUtils.gm.animScript.doShootAnim(magicPoint, toPoint, 0, true, ()=>
        {
            if (effBoard.backPanel == null)
            {
                effBoard.backPanel = new BoardPanel(JMFUtils.gm.backPanelTypes[FireTypeIndex], lstStrength[rnd], effBoard);
            }
            effBoard.backPanel.setType(JMFUtils.gm.backPanelTypes[FireTypeIndex], lstStrength[rnd], true);
            JMFUtils.gm.animScript.doAnim(animType.CONVERTSPEC, effBoard.arrayRef);
            effBoard.mustWait = false;
        });

        return true;
    }

    /// <summary>
    /// Targets any filled tile with a non-empty default panel whose piece is not already Poisoned,
    /// and poisons that piece when the projectile lands.
    /// </summary>
    private bool castPoison()
    {
        List<Board> lstCanEffect = new List<Board>();
     
        Board poisonBoard;
        Board[,] boards = JMFUtils.gm.board;
        int x, x_max = boards.GetLength(0);
        int y, y_max = boards.GetLength(1);
        for (x = 0; x < x_max; x++)
        {
            for (y = 0; y < y_max; y++)
            {
                poisonBoard = boards[x, y];
                if (poisonBoard.defaultPanel.pndDef is EmptyPanel)
                    continue;//1.无底板

                if (poisonBoard.isFilled && poisonBoard.piece.state != GamePiece.PieceState.Poisoned)
                {
                    lstCanEffect.Add(poisonBoard);
                }
            }
        }

        int targetCount = lstCanEffect.Count;
        if (targetCount <= 0)
        {
            Debug.Log("没找到可作用的目标");
            return false;//1.没找到可作用的目标
        }

        int rnd = Random.Range(0, targetCount);
        Board effBoard = lstCanEffect[rnd];
        effBoard.mustWait = true;

        Bone boltPoint = anim.skeleton.FindBone("MagicPoint");
        Vector3 magicPoint = new Vector3(boltPoint.worldX, boltPoint.worldY, transform.position.z);
        magicPoint = transform.TransformPoint(magicPoint);

        Vector3 toPoint = new Vector3(effBoard.position.x, effBoard.position.y, transform.position.z);
        JMFUtils.gm.animScript.doShootAnim(magicPoint, toPoint, 0, true, ()=>
        {            
            effBoard.piece.ChangeState(GamePiece.PieceState.Poisoned);
            JMFUtils.gm.animScript.doAnim(animType.CONVERTSPEC, effBoard.arrayRef);
            effBoard.mustWait = false;
        });

        return true;
    }
}
