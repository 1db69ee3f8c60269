/*
 * Runs a lane-tapping rhythm minigame. InitMinigame builds a random spawn schedule and per-lane
 * pools, and StartMinigame plays the countdown and sets the started flag after countdownTime. Each
 * Update then asks PatternGenerator which lanes are due, spawns bubbles that travel each lane's
 * BezierCurve, and drops bubbles that reach the end as misses. A button press hits the
 * furthest-along bubble on its lane inside the good window around progress 0.7; hits add score by
 * window and build the combo, while misses cost score and lower it. When the schedule is exhausted
 * it shows completion and then reports the score as a 0..1 fraction of all spawned elements.
 */
using Chui;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public static class ComboEnumExtensions {
    /// <summary>
    /// Steps one combo level up; Perfect stays at Perfect, and any value outside the four cases
    /// falls back to Meh.
    /// </summary>
    public static ComboEnum Next(this ComboEnum comboEnum) {
        switch (comboEnum)
        {
            case ComboEnum.Meh: return ComboEnum.Good;
            case ComboEnum.Good: return ComboEnum.Great;
            case ComboEnum.Great: return ComboEnum.Perfect;
            case ComboEnum.Perfect: return ComboEnum.Perfect;
            default: return ComboEnum.Meh;
        }
    }

    /// <summary>
    /// Steps one combo level down, with Meh as the floor.
    /// </summary>
    public static ComboEnum Previous(this ComboEnum comboEnum)
    {
        switch (comboEnum)
        {
            case ComboEnum.Meh: return ComboEnum.Meh;
            case ComboEnum.Good: return ComboEnum.Meh;
            case ComboEnum.Great: return ComboEnum.Good;
            case ComboEnum.Perfect: return ComboEnum.Great;
            default: return ComboEnum.Meh;
        }
    }
}

public class MusicMiniGame : MonoBehaviour
{
    /// <summary>
    /// Lane progress (0 at spawn, 1 at the end) where the hit windows are centred; each window
    /// bound is this value minus or plus this value times a model fraction.
    /// </summary>
    private const float splineHitCenter = 0.7f;
    public float countdownTime = 3f;
    /// <summary>
    /// Full turn of the clock hand around Z, reached when no time is left.
    /// </summary>
    private Vector3 maxRotation = new Vector3(0,0, 360);

    private PatternGenerator.AllPaternsInfo tracksInfo;

    public GameObject goodComboTextPrefab;
    public GameObject greatComboTextPrefab;
    public GameObject perfectComboTextPrefab;

    private GameObject goodComboText;
    private GameObject greatComboText;
    private GameObject perfectComboText;

    private ComboEnum currentComboCounterLevel;
    /// <summary>
    /// Consecutive hits since the last combo change; both UpgradeCombo and DegreadeCombo set it
    /// back to 0.
    /// </summary>
    private int hitsWithoutMissOnThisLevel;


    public MusicObjectGenerator musicObjectGenerator;
    public List<GameObject> lanes;
    public List<GameObject> lanesModels;
    /// <summary>
    /// Bubbles currently travelling; Update and FindNearestTransformOnLane read it, and
    /// RemoveTransform takes entries out.
    /// </summary>
    private List<MoveOnLane> movingTransforms;

    private PatternGenerator patternGenerator;

    public List<GameObject> buttons;
    public GameObject closeMeButton;

    public GameObject clockHand;

    public GameObject countdownTextPrefab;
    private GameObject countdownTextInstance;

    public VerticalProgressBar timeProgress;
    public VerticalProgressBar scoreProgress;

    private Action<float> onMusicgameFinish;

    private float _currentScore;
    /// <summary>
    /// Every assignment also moves the score bar to score divided by element count, e.g. 4 of 10
    /// gives 0.4; the bar is skipped when there are no elements, which avoids dividing by zero.
    /// Misses can push the score below zero.
    /// </summary>
    private float currentScore { get { return _currentScore; } 
        set {
            _currentScore = value;
            if(scoreProgress != null && tracksInfo.numberOfElements > 0) {
                scoreProgress.SetProgress(_currentScore / tracksInfo.numberOfElements);
            }
        }
    }

    /// <summary>
    /// Despite the name, this value is used as the seconds a bubble takes to cross its lane, and as
    /// the delay before the end-of-game calls.
    /// </summary>
    private float movingBubbleSpeed { get { return @_.gameModel.minigame.minigame_settings.minigame_speed; } }

    struct FloatPair
    {
        public float smaller;
        public float bigger;
        public FloatPair(float smaller, float bigger) { this.smaller = smaller; this.bigger = bigger; }
        /// <summary>
        /// Both bounds are exclusive, so a progress exactly on a bound is outside the window.
        /// </summary>
        public bool isInside(float value) { return value > smaller && value < bigger; }
    }

    /// <summary>
    /// The combo texts are created once here, so InitMinigame must not rely on them being
    /// recreated.
    /// </summary>
    void Start()
    {
        closeMeButton.SetActive(false);
        CreateTexts();
    }

    private void CreateTexts()
    {
        goodComboText = CreateText(goodComboTextPrefab);
        greatComboText = CreateText(greatComboTextPrefab);
        perfectComboText = CreateText(perfectComboTextPrefab);
    }

    /// <summary>
    /// Parents the instance under this object and resets its scale, so prefabs show at their
    /// authored size.
    /// </summary>
    private GameObject CreateText(GameObject prefab)
    {
        var text = Instantiate(prefab);
        text.transform.parent = this.transform;
        text.transform.localScale = Vector3.one;
        return text;
    }

    /// <summary>
    /// Must run before StartMinigame: it assigns the patterns, pools and mover list that Update and
    /// the click handlers use. Init(10) draws ten random patterns.
    /// </summary>
    public void InitMinigame(Action<float> onFinish) {
        onMusicgameFinish = onFinish;
        patternGenerator = new PatternGenerator();
        tracksInfo = patternGenerator.Init(10);
        musicObjectGenerator.Init(lanes.Count);
        movingTransforms = new List<MoveOnLane>();
        // Assigned through the property after tracksInfo is set, so the score bar is reset against
        // the new element count.
        currentScore = 0;
        musicGameStarted = false;

        InitButtons();
        InitCountdowner();
    }

    private void InitCountdowner()
    {
        // The countdown text also plays the end-of-level animation in ShowCompleted, so it is kept
        // in a field.
        countdownTextInstance = UnityEngine.Object.Instantiate(countdownTextPrefab);
        countdownTextInstance.transform.parent = this.transform;
        countdownTextInstance.transform.localPosition = new Vector3(0, 660, -20);
        countdownTextInstance.transform.localScale = Vector3.one;
    }

    public void InitButtons() {
        int index = 0;
        foreach (var button in buttons) {
            // Copies the index so each button's closure keeps its own lane number instead of the
            // shared loop counter.
            int localIndex = index++;
            button.GetEventHandlers().onPressed.Set(ti => { onClick(localIndex); return true; });
        }

        // The close button rebuilds the minigame window from scratch: all windows close, then a
        // fresh one opens with a null argument.
        closeMeButton.GetEventHandlers().onClicked.Set(delegate {
            @_.windowManager.CloseAllWindows();
            var miniGame = @_.windowManager.OpenWindow(@_.WindowsCatalogue.miniGameWindow);
            miniGame.GetComponent<MiniGameWindow>().Init(null);
            return true;
        });
    }
    private bool musicGameStarted;
    private bool finishInvoked;

    public void StartMinigame() {
        countdownTextInstance.GetComponent<MiniGameTextAnimator>().StartCountdown();
        // Invoke works by method name, so renaming StartSpawning would silently stop the game from
        // starting.
        Invoke("StartSpawning", countdownTime);
    }
    private void StartSpawning() {
        musicGameStarted = true;
    }

    private void AddNewObjectToLane(int laneIndex) {
        // Lane indices outside the lanes list are ignored, so no bubble is spawned for them.
        if (lanes.Count > laneIndex && laneIndex >= 0)
        {
            lanesModels[laneIndex].GetComponent<Animator>().SetTrigger("spawn");
            var toPush = musicObjectGenerator.GetObjectForLane(laneIndex, lanes[laneIndex]);
            // The mover's duration is movingBubbleSpeed, so the bubble reaches the end of the
            // curve after that many seconds.
            movingTransforms.Add(new MoveOnLane(laneIndex, lanes[laneIndex].GetComponent<BezierCurve>(), toPush, movingBubbleSpeed));
        }
    }

    void onClick(int laneIndex) {
        @_.audioManager.playAudio("m_1", false, 0.2f);
        lanesModels[laneIndex].GetComponent<Animator>().SetTrigger("glow");
        FindNearestTransformOnLane(laneIndex);
    }

    /// <summary>
    /// Picks, among bubbles on this lane whose progress lies inside the good window, the one
    /// furthest along; e.g. bubbles at 0.5 and 0.75 both inside give 0.75. With no candidate the
    /// tap is a miss, which subtracts the miss cost and steps the combo down.
    /// </summary>
    void FindNearestTransformOnLane(int laneIndex) {
        float highestProgress = float.MinValue;
        MoveOnLane highest = null;

        foreach(var mover in movingTransforms) {
            if(mover.laneIndex == laneIndex && mover.currentProgress > highestProgress) {
                if (getGoodRange().isInside(mover.currentProgress)) {
                    highest = mover;
                    highestProgress = mover.currentProgress;
                }
            }
        }

        if(highest != null) {
            // Particles are placed at the bubble's world position before RemoveTransform sends the
            // bubble back to its pool.
            musicObjectGenerator.GetParticlesForBubble(laneIndex, highest.movingObject.transform.position);
            HitEffect(laneIndex, highest.currentProgress);
            RemoveTransform(highest);
        } else {
            currentScore -= @_.gameModel.minigame.music_game_miss_cost;
            DegreadeCombo();
        }
    }


    /// <summary>
    /// The hit is counted toward the combo before scoring. The perfect window is tested first, then
    /// great, and anything else that passed the good check scores as good, so with overlapping
    /// windows the best one wins.
    /// </summary>
    private void HitEffect(int laneIndex, float value) {
        @_.audioManager.playAudio("pick", false, 0.3f);
        hitsWithoutMissOnThisLevel++;
        CheckCombo();
        if(getPerfectRange().isInside(value)) {
            currentScore += @_.gameModel.minigame.music_game_perfect_hit_value;
            lanesModels[laneIndex].GetComponent<Animator>().SetTrigger("hitPerfect");
            @_.audioManager.playAudio("perfect", false, 1f);
        } else if(getGreatRange().isInside(value)) {
            lanesModels[laneIndex].GetComponent<Animator>().SetTrigger("hitGreat");
            currentScore += @_.gameModel.minigame.music_game_great_hit_value;
            @_.audioManager.playAudio("great", false, 1f);
        } else {
            lanesModels[laneIndex].GetComponent<Animator>().SetTrigger("hitGood");
            currentScore += @_.gameModel.minigame.music_game_good_hit_value;
            @_.audioManager.playAudio("good", false, 1f);
        }
    }

    private void CheckCombo()
    {
        // E.g. with need_for_next_combo at 5, the fifth hit in a row upgrades the combo and
        // restarts the count.
        if(hitsWithoutMissOnThisLevel >= @_.gameModel.minigame.need_for_next_combo)
        {
            UpgradeCombo();
        }
    }

    FloatPair getPerfectRange() {
        // With a down fraction of 0.1 and an up fraction of 0.2 this gives the window (0.63,
        // 0.84).
        return new FloatPair(splineHitCenter - splineHitCenter * @_.gameModel.minigame.music_game_perfect_range_down, splineHitCenter + splineHitCenter * @_.gameModel.minigame.music_game_perfect_range_up);
    }
    FloatPair getGoodRange() {
        return new FloatPair(splineHitCenter - splineHitCenter * @_.gameModel.minigame.music_game_good_range_down, splineHitCenter + splineHitCenter * @_.gameModel.minigame.music_game_good_range_up);
    }
    FloatPair getGreatRange() {
        return new FloatPair(splineHitCenter - splineHitCenter * @_.gameModel.minigame.music_game_great_range_down, splineHitCenter + splineHitCenter * @_.gameModel.minigame.music_game_great_range_up);
    }

    /// <summary>
    /// Moves one pooled object along one lane curve over a fixed duration, counting elapsed time
    /// rather than distance.
    /// </summary>
    public class MoveOnLane
    {
        float currentTime = 0;
        float duration = 0;
        public int laneIndex;
        public GameObject movingObject;
        BezierCurve lane;
        public bool ended;

        /// <summary>
        /// Elapsed time over duration, from 0 at spawn toward 1 at the lane end; e.g. 1.5 s into a
        /// 2 s run gives 0.75.
        /// </summary>
        public float currentProgress { get { return currentTime / duration; } }

        public MoveOnLane(int laneIndex, BezierCurve lane, GameObject movingObject, float speed)
        {
            currentTime = 0;
            this.duration = speed;
            this.movingObject = movingObject;
            this.lane = lane;
            this.laneIndex = laneIndex;
            ended = false;
        }

        //return true if ended
        public bool Do(float deltaTime)
        {
            // While time remains, the object sits at the curve point for the current progress,
            // scaled by 0.2 with x forced to 0. Once the duration is reached it is flagged ended,
            // moved to the curve start, and true is returned once.
            currentTime += deltaTime;
            bool finished = false;
            if (currentTime < duration)
            {
                finished = false;
                var progress = currentTime / duration;
                movingObject.transform.localPosition = (lane.GetPointAt(progress) * 0.2f).getWithX(0);
            }
            else
            {
                finished = ended = true;
                movingObject.transform.localPosition = lane.GetPointAt(0);
            }
            return finished;
        }
    }

    void Update()
    {
        // Nothing moves or spawns until StartSpawning has set the flag after the countdown.
        if (!musicGameStarted)
        {
            return;
        }
        CreateItemsFromPattern(Time.deltaTime);

        // Finished movers are collected here and removed after the loop, because removing from
        // movingTransforms while enumerating it would throw.
        List<MoveOnLane> remove = new List<MoveOnLane>();
        foreach (var mover in movingTransforms)
        {
            if (!mover.ended)
            {
                if (mover.Do(Time.deltaTime))
                {
                    remove.Add(mover);
                }
            }
        }
        // Each bubble that reached the lane end is returned to its pool and lowers the combo, but
        // unlike a missed tap it costs no score.
        RemoveItems(remove);

        UpdateTime();
    }

    private void UpdateTime()
    {
        // timeLeft is the time remaining as a fraction from 1 to 0, e.g. 15 of 30 seconds gone gives 0.5
        // and half a turn of the hand.
        var timeLeft = Mathf.Clamp((1 - timeRunning / tracksInfo.totalTime), 0, 1);
        // At timeLeft 1 the hand is at zero rotation, and at 0 it is at the full 360-degree turn.
        clockHand.transform.eulerAngles = Vector3.Lerp(maxRotation, Vector3.zero, timeLeft);   
        // Time is advanced after the angle is computed, so the hand and bar show the previous
        // frame's elapsed time.
        timeRunning += Time.deltaTime;
        // The time bar shows the remaining fraction, shrinking from 1 to 0.
        timeProgress.SetProgress(timeLeft);
    }

    private float timeRunning;
    /// <summary>
    /// A null result means every pattern has been used. finishInvoked makes sure the end calls are
    /// scheduled only once: completion shows after one bubble travel time, so the last bubbles can
    /// reach the end, and the result is reported one second later.
    /// </summary>
    private void CreateItemsFromPattern(float deltaTime) {
        var pattern = patternGenerator.CreateAtWhichLane(deltaTime);
        if (pattern == null)
        {
            if (!finishInvoked)
            {
                finishInvoked = true;
                Invoke("FinishMusicgame", movingBubbleSpeed + 1);
                Invoke("ShowCompleted", movingBubbleSpeed);
            }
            return;
        }
        // Several lanes can be due in the same frame, and each gets its own bubble.
        foreach (var p in pattern)
        {
            AddNewObjectToLane(p);
        }
    }

    void ShowCompleted()
    {
        @_.audioManager.playAudio("main_success", false, 1f);
        countdownTextInstance.GetComponent<Animator>().SetTrigger("EndLevel");
    }

    /// <summary>
    /// Stops Update and reports score over element count clamped to 0..1; e.g. 7.5 over 10 elements
    /// reports 0.75, and a negative score reports 0.
    /// </summary>
    void FinishMusicgame()
    {
        musicGameStarted = false;
        onMusicgameFinish(Mathf.Clamp01(currentScore/tracksInfo.numberOfElements)); 
    }

    /// <summary>
    /// Each removed item counts as a miss for the combo, one step down per item.
    /// </summary>
    public void RemoveItems (List<MoveOnLane> toRemove) {
        foreach(var e in toRemove)
        {
            RemoveTransform(e);
            DegreadeCombo();
        }
    }

    /// <summary>
    /// The pool push is what hides the bubble, so removal from the list and the push must happen
    /// together.
    /// </summary>
    private void RemoveTransform(MoveOnLane mover)
    {
        movingTransforms.Remove(mover);
        musicObjectGenerator.Push(mover.laneIndex, mover.movingObject);
    }

    /// <summary>
    /// The hit counter is reset even at Perfect, where Next returns the same level and no animation
    /// or sound plays.
    /// </summary>
    private void UpgradeCombo()
    {
        hitsWithoutMissOnThisLevel = 0;
        var next = currentComboCounterLevel.Next();
        if (currentComboCounterLevel != next) {
            var toHideCombo = ComboLevelToText(currentComboCounterLevel);
            if (toHideCombo != null) {
                toHideCombo.GetComponent<Animator>().SetTrigger("Hide");
            }

            var toShowCombo = ComboLevelToText(next);
            if (toShowCombo != null) {
                toShowCombo.GetComponent<Animator>().SetTrigger("Upgrade");
            }

            @_.audioManager.playAudio("small_success", false, 0.4f);
            currentComboCounterLevel = next;
        }
    }

    /// <summary>
    /// The hit counter is reset even at Meh; the current level's text is hidden and the lower
    /// level's text plays Downgrade.
    /// </summary>
    private void DegreadeCombo()
    {
        hitsWithoutMissOnThisLevel = 0;
        var previous = currentComboCounterLevel.Previous();
        if (currentComboCounterLevel != previous)
        {
            var toHideCombo = ComboLevelToText(currentComboCounterLevel);
            if (toHideCombo != null)
            {
                toHideCombo.GetComponent<Animator>().SetTrigger("Hide");
            }

            var toShowCombo = ComboLevelToText(previous);
            if (toShowCombo != null)
            {
                toShowCombo.GetComponent<Animator>().SetTrigger("Downgrade");
            }

            @_.audioManager.playAudio("fail", false, 1f);
            currentComboCounterLevel = previous;
        }
    }

    /// <summary>
    /// Meh has no text, so changes to or from Meh animate only one side.
    /// </summary>
    private GameObject ComboLevelToText(ComboEnum comboLevel) {
        switch (comboLevel)
        {
            case ComboEnum.Meh: return null;
            case ComboEnum.Good: return goodComboText;
            case ComboEnum.Great: return greatComboText;
            case ComboEnum.Perfect: return perfectComboText;
            default: return null;
        }
    }
}
