/*
 * Runs a monster that sits on one board tile: it shows a Spine animation and a life bar, takes
 * damage with a reused floating number, and on cast(board) applies its attack type to one random
 * neighbour of the given board tile. Damage makes it faint for two recover() calls, during which
 * the hurt animation loops. After that it returns to idle. On death the animation object destroys
 * itself when the die clip completes, and Reset() rebuilds the monster from its id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine;

public class MonsterControl : MonoBehaviour {
    public string monsterID = "01";
    /// <summary>
    /// Tile coordinates passed to the board animation script for the hurt effect.
    /// </summary>
    public int[] arrayRef;
    public float animScale;
    public EncryptValue monsterLife= new EncryptValue(0);
    public EncryptValue curLife= new EncryptValue(0);
    public BossControl.AttackType attackType;
    /// <summary>
    /// -1 means not fainted; hurt() sets 2 and recover() counts it down.
    /// </summary>
    public int faintCount = -1;

    private Slider lifebar;
    /// <summary>
    /// Public so other code can reach the skeleton; it is replaced on each initMonster.
    /// </summary>
    [HideInInspector]
    public SkeletonAnimation anim;
    private bool deadPlayed;
    private Text txtHurt;

    void Awake()
    {
        lifebar = transform.FindChild("Life").GetComponent<Slider>();
        txtHurt = transform.FindChild("txtHurt").GetComponent<Text>();
        txtHurt.text = string.Empty;
        LeanTween.textAlpha(txtHurt.GetComponent<RectTransform>(), 0, 0);
    }

    void Start()
    {
        if (monsterID != string.Empty)
        {
            initMonster();
        }
    }

    /// <summary>
    /// Clears the death and faint state, then builds a new Spine animation, so Start and Reset
    /// share one path.
    /// </summary>
    private void initMonster()
    {
        deadPlayed = false;
        faintCount = -1;
        anim = SpineUtil.CreateMonster(monsterID, transform, animScale, "Gems", 0);
        playAnim(BossControl.AnimType.Idle);
        updateLife();
    }

    public void recover()
    {
        // Example: after a hit, faintCount goes 2 to 1 to 0, and at 0 idle resumes; one more call
        // drops it to -1, after which nothing happens.
        if (faintCount > -1)
        {
            faintCount--;
            Debug.Log("faintcount:" + faintCount);
            if (faintCount == 0 && !isDead())
            {                
                playAnim(BossControl.AnimType.Idle);
            }
        }
    }

    public void hurt(int val)
    {
        // Set before the damage clamp, so even a zero-damage hit restarts the faint.
        faintCount = 2;

        val = Mathf.Min(val, curLife.value);
        if (val <= 0)
            return;

        // One shared text object; cancelling its running tweens lets a new hit restart the number
        // cleanly.
        LeanTween.cancel(txtHurt.gameObject);
        LeanTween.textAlpha(txtHurt.GetComponent<RectTransform>(), 1, 0.2f);

        curLife.change(-val);
        txtHurt.text = "-" + val.ToString();
        txtHurt.transform.localPosition = Vector3.zero;
        LeanTween.moveLocalY(txtHurt.gameObject, 80, 1);
        // After 1 s the number fades and then returns to the centre for the next hit.
        LeanTween.textAlpha(txtHurt.GetComponent<RectTransform>(), 0, 0.2f).setDelay(1).setOnComplete(() => {
            txtHurt.transform.localPosition = Vector3.zero;
        });
        updateLife();
        playAnim(BossControl.AnimType.Hurt);
    }

    public void playAnim(BossControl.AnimType type)
    {
        switch (type)
        {
            case BossControl.AnimType.Idle:
                anim.state.SetAnimation(0, "m01", true);
                break;
            case BossControl.AnimType.Cast:
                if (anim.AnimationName != "m02" && !isDead())
                {
                    anim.state.SetAnimation(0, "m02", false);
                    anim.state.AddAnimation(0, "m01", true, 1);
                }
                break;
            case BossControl.AnimType.Hurt:
                if (anim.AnimationName != "m03" && !isDead())
                {
                    JMFUtils.gm.audioScript.monsterHitFx.play();
                    JMFUtils.gm.animScript.doAnim(animType.MONSTERHURT, arrayRef);
                    // Loops, unlike the boss; the loop ends only when recover() brings faintCount
                    // to 0 or the monster dies.
                    anim.state.SetAnimation(0, "m03", true);
                }
                break;
            case BossControl.AnimType.Die:
                if (!deadPlayed)
                {
                    JMFUtils.gm.audioScript.monsterDieFx.play();
                    deadPlayed = true;
                    anim.state.SetAnimation(0, "m04", false);
                    // Must follow SetAnimation so the hook attaches to the m04 entry now current
                    // on track 0.
                    destroyAnimOnCompleted();
                }
                break;
        }

        anim.skeleton.SetSlotsToSetupPose();
        anim.skeleton.SetBonesToSetupPose();
    }

    private void destroyAnimOnCompleted()
    {
        // The local copy pins this skeleton, so a later initMonster that replaces anim does not
        // redirect the destruction.
        SkeletonAnimation animTobeDestory = anim;
        animTobeDestory.state.GetCurrent(0).Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount)
        {
            Destroy(animTobeDestory.gameObject);
        };
    }

    public void updateLife()
    {
        // Float fraction of remaining life, e.g. 30 of 120 gives 0.25.
        lifebar.value = 1f * curLife.value / monsterLife.value;
        lifebar.GetComponentInChildren<Text>().text = curLife.value.ToString();
    }

    public bool isDead()
    {
        return deadPlayed || curLife.value <= 0;
    }

    /// <summary>
    /// Adds a child named Anim when none is present, then reinitialises the animation, life
    /// display, death and faint state.
    /// </summary>
    public void Reset()
    {
        if (transform.FindChild("Anim") == null)
        {
            GameObject anim = new GameObject();
            anim.name = "Anim";
            anim.transform.SetParent(transform,false);
        }

        initMonster();
    }

    /// <summary>
    /// Box and Fire play the generic cast sound before targeting, even when no target is found;
    /// Frost plays its own sounds only after a target is chosen, and Poison plays none.
    /// </summary>
    public void cast(Board board)
    {
        if (isDead())
            return;

        bool success = false;
        switch (attackType)
        {
            case BossControl.AttackType.Box:
                JMFUtils.gm.audioScript.monsterCastFx.play();
                success = castBox(board);
                break;
            case BossControl.AttackType.Fire:
                JMFUtils.gm.audioScript.monsterCastFx.play();
                success = castFire(board);
                break;
            case BossControl.AttackType.Frost:
                success = castFrost(board);
                break;
            case BossControl.AttackType.Poison:
                success = castPoison(board);
                break;
            default:
                break;
        }

        if (success)
            playAnim(BossControl.AnimType.Cast);
    }

    /// <summary>
    /// Picks a filled neighbour with no front panel or a box below durability 2. A new box starts
    /// at durability 0; an existing box is raised by one.
    /// </summary>
    private bool castBox(Board board)
    {
        int BoxTypeIndex = 6;

        List<Board> lstCanEffect = new List<Board>();
        List<int> lstStrength = new List<int>();

        int intensity = 0;

        foreach (Board neighbour in board.allNeighbourBoards)
        {
            if (!neighbour.isFilled)//1.未生成完成
                continue;

            if (neighbour.frontPanel != null && neighbour.frontPanel.pndDef is BoxPanel && neighbour.frontPanel.durability < 2)
            {
                intensity = Mathf.Max(1, neighbour.frontPanel.durability + 1);
            }

            if (neighbour.frontPanel == null || intensity > 0)
            {
                lstCanEffect.Add(neighbour);
                lstStrength.Add(intensity);
            }
            intensity = 0;
        }

        int targetCount = lstCanEffect.Count;
        if (targetCount <= 0)
            return false;//1.没找到可作用的目标

        int rnd = Random.Range(0, targetCount);

        Board effBoard = lstCanEffect[rnd];
        effBoard.mustWait = true;

        Vector3 toPoint = new Vector3(effBoard.position.x, effBoard.position.y, transform.position.z);
        JMFUtils.gm.animScript.doMonsterCastAnim(transform.position, toPoint, BossControl.AttackType.Box, () =>
        {
            if (effBoard.frontPanel == null)
            {
                effBoard.frontPanel = new BoardPanel(board.gm.frontPanelTypes[BoxTypeIndex], 0, effBoard);
                effBoard.frontPanel.initPanel();
            }
            else
            {
                // Clamped to 0 to 2: durability 1 becomes 2 and durability -1 becomes 0.
                effBoard.frontPanel.setType(board.gm.frontPanelTypes[BoxTypeIndex], Mathf.Min(2,Mathf.Max(0,effBoard.frontPanel.durability+1)), true);
            }
            effBoard.mustWait = false;
        });

        return true;
    }

    /// <summary>
    /// Same as castBox but with FrostPanel, frontPanelTypes index 1 and ice cast and impact sounds.
    /// </summary>
    private bool castFrost(Board board)
    {
        int FrostTypeIndex = 1;

        List<Board> lstCanEffect = new List<Board>();
        List<int> lstStrength = new List<int>();

        int intensity = 0;

        foreach (Board neighbour in board.allNeighbourBoards)
        {
            if (!neighbour.isFilled)//1.未生成完成
                continue;

            if (neighbour.frontPanel != null && neighbour.frontPanel.pndDef is FrostPanel && neighbour.frontPanel.durability < 2)
            {
                intensity = Mathf.Max(1, neighbour.frontPanel.durability + 1);
            }

            if (neighbour.frontPanel == null || intensity > 0)
            {
                lstCanEffect.Add(neighbour);
                lstStrength.Add(intensity);
            }
            intensity = 0;
        }

        int targetCount = lstCanEffect.Count;
        if (targetCount <= 0)
            return false;//1.没找到可作用的目标

        int rnd = Random.Range(0, targetCount);

        Board effBoard = lstCanEffect[rnd];
        effBoard.mustWait = true;

        JMFUtils.gm.audioScript.monsterCastIceFx.play();
        Vector3 toPoint = new Vector3(effBoard.position.x, effBoard.position.y, transform.position.z);
        JMFUtils.gm.animScript.doMonsterCastAnim(transform.position, toPoint, BossControl.AttackType.Frost, ()=>
        {
            JMFUtils.gm.audioScript.monsterIceHitFx.play();
            if (effBoard.frontPanel == null)
            {
                effBoard.frontPanel = new BoardPanel(board.gm.frontPanelTypes[FrostTypeIndex], 0, effBoard);
                effBoard.frontPanel.initPanel();
            }
            else
            {
                effBoard.frontPanel.setType(board.gm.frontPanelTypes[FrostTypeIndex], Mathf.Min(2, Mathf.Max(0, effBoard.frontPanel.durability + 1)), true);
            }
            effBoard.mustWait = false;
        });

        return true;
    }

    /// <summary>
    /// Applies at once with no projectile and no mustWait, using the neighbour's back layer and the
    /// precomputed strength from the parallel list.
    /// </summary>
    private bool castFire(Board board)
    {
        int FireTypeIndex = 3;

        List<Board> lstCanEffect = new List<Board>();
        List<int> lstStrength = new List<int>();

        int intensity = 0;

        foreach (Board neighbour in board.allNeighbourBoards)
        {
            if (neighbour.backPanel != null && neighbour.backPanel.pndDef is FirePanel && neighbour.backPanel.durability < 2)
            {
                intensity = Mathf.Max(1, neighbour.backPanel.durability + 1);
            }

            if (neighbour.backPanel == null || intensity > 0)
            {
                lstCanEffect.Add(neighbour);
                lstStrength.Add(intensity);
            }
            intensity = 0;
        }

        int targetCount = lstCanEffect.Count;
        if (targetCount <= 0)
            return false;//1.没找到可作用的目标

        int rnd = Random.Range(0, targetCount);

        JMFUtils.gm.animScript.doAnim(animType.CONVERTSPEC, lstCanEffect[rnd].arrayRef);
        if (lstCanEffect[rnd].backPanel == null)
        {
            lstCanEffect[rnd].backPanel = new BoardPanel(board.gm.backPanelTypes[FireTypeIndex], lstStrength[rnd], lstCanEffect[rnd]);
        }
        lstCanEffect[rnd].backPanel.setType(board.gm.backPanelTypes[FireTypeIndex], lstStrength[rnd], true);

        return true;
    }

    /// <summary>
    /// Immediately poisons the piece on one random filled neighbour that is not already poisoned.
    /// </summary>
    private bool castPoison(Board board)
    {
        List<Board> lstCanEffect = new List<Board>();

        foreach (Board neighbour in board.allNeighbourBoards)
        {
            if (neighbour.isFilled && neighbour.piece.state != GamePiece.PieceState.Poisoned)
            {
                lstCanEffect.Add(neighbour);
            }
        }

        int targetCount = lstCanEffect.Count;
        if (targetCount <= 0)
            return false;//1.没找到可作用的目标

        int rnd = Random.Range(0, targetCount);


        JMFUtils.gm.animScript.doAnim(animType.CONVERTSPEC, lstCanEffect[rnd].arrayRef);
        lstCanEffect[rnd].piece.ChangeState(GamePiece.PieceState.Poisoned);

        return true;
    }
}
