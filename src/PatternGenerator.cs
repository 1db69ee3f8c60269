/*
 * Builds the spawn schedule for the music minigame. Init draws random patterns from the game
 * model, stacks them, and returns their summed duration and spawn count. CreateAtWhichLane is then
 * called once per frame with the frame time. It returns the lanes whose spawn times have passed in
 * the current pattern, and moves on to the next pattern when the current one is empty. It returns
 * null once every pattern has been used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PatternGenerator
{
    public struct SpawnInformation
    {
        public int lane;
        public float spawnTime;
        public SpawnInformation(int lane, float spawnTime) { this.lane = lane; this.spawnTime = spawnTime; }
    }

    /// <summary>
    /// Wraps one pattern as a queue in list order; dequeuing assumes the list is sorted by
    /// ascending spawnTime.
    /// </summary>
    public class Pattern
    {
        public float maxTime = 0;
        public Queue<SpawnInformation> patternQueue;

        public Pattern(List<SpawnInformation> pattern)
        {
            patternQueue = new Queue<SpawnInformation>();
            foreach (var p in pattern)
            {
                patternQueue.Enqueue(p);
                // maxTime ends up as the latest spawn time, which is taken as the pattern's
                // length.
                if (p.spawnTime > maxTime) maxTime = p.spawnTime;
            }
        }

        public int sizeOfPattern { get { return patternQueue.Count; } }
    }

    Stack<Pattern> allPatterns;
    List<List<SpawnInformation>> patternsFromModel;

    private float currentPatternTime = 0;
    private Pattern currentPattern;

    public struct AllPaternsInfo {
        public float totalTime;
        public float lastPatternTime;
        public int numberOfElements;
        public AllPaternsInfo(float totalTime, float lastPatternTime, int numberOfElements) {
            this.totalTime = totalTime;
            this.lastPatternTime = lastPatternTime;
            this.numberOfElements = numberOfElements;
        }
    }

    /// <summary>
    /// totalTime is the sum of the drawn patterns' maxTime values with no gaps; e.g. Example1 and
    /// Example2, both ending at 3 s, total 6 s.
    /// </summary>
    public AllPaternsInfo Init(int numberOfPatterns)
    {
        FillFromModel();
        allPatterns = new Stack<Pattern>();
        var tracksInfo = new AllPaternsInfo(0, 0, 0);
        
        for (int i = 0; i < numberOfPatterns; ++i)
        {
            var randomPattern = getRandomPattern();
            // The first pattern drawn sits at the bottom of the stack, so lastPatternTime is the
            // length of the pattern played last.
            if(i == 0) {
                tracksInfo.lastPatternTime = randomPattern.maxTime;
            }
            allPatterns.Push(randomPattern);
            tracksInfo.totalTime += randomPattern.maxTime;
            tracksInfo.numberOfElements += randomPattern.sizeOfPattern;
        }

        return tracksInfo;
    }

    void FillFromModel()
    {
        patternsFromModel = @_.gameModel.minigame.getAllPatterns();
        
    }

    private Pattern getRandomPattern()
    {
        // Random.Range with int arguments excludes the upper bound, so every model pattern can be
        // drawn and repeats are allowed.
        return new Pattern(patternsFromModel[Random.Range(0, patternsFromModel.Count)]);
    }

    public List<int> CreateAtWhichLane(float deltaTime) {
        currentPatternTime += deltaTime;
        // When a pattern empties, the next one starts on the following call with its clock reset
        // to 0, right after the previous pattern's last spawn; that frame's delta is dropped.
        if (currentPattern == null || currentPattern.sizeOfPattern == 0)
        {
            if (allPatterns.Count > 0 && allPatterns.Peek() != null)
            {
                currentPattern = allPatterns.Pop();
                currentPatternTime = 0;
            }
            else
            {
                return null;
            }
        }

        List<int> ret = new List<int>();

        // Releases every spawn whose time is strictly before the pattern clock; e.g. with times
        // 0.5, 0.5 and 1.0 and a clock of 0.6, two lanes come out. When nothing is due the result
        // is an empty list, not null.
        while (currentPattern.sizeOfPattern > 0
            && currentPattern.patternQueue.Peek().spawnTime < currentPatternTime)
        {
            ret.Add(currentPattern.patternQueue.Dequeue().lane);
        }
        
        return ret;
    }

    /// <summary>
    /// Hand-written pattern: eight spawns over four lanes, ending at 3 s.
    /// </summary>
    public List<SpawnInformation> Example1() {
        List<SpawnInformation> patterns = new List<SpawnInformation>();
        patterns.Add(new SpawnInformation(0, 0.5f));
        patterns.Add(new SpawnInformation(1, 0.5f));
        patterns.Add(new SpawnInformation(0, 1.0f));
        patterns.Add(new SpawnInformation(1, 1.5f));
        patterns.Add(new SpawnInformation(2, 2.0f));
        patterns.Add(new SpawnInformation(3, 2.0f));
        patterns.Add(new SpawnInformation(1, 2.5f));
        patterns.Add(new SpawnInformation(0, 3f));
        return patterns;
    }

    /// <summary>
    /// Hand-written pattern: ten spawns over four lanes, ending at 3 s.
    /// </summary>
    public List<SpawnInformation> Example2() {
        List<SpawnInformation> patterns = new List<SpawnInformation>();
        patterns.Add(new SpawnInformation(3, 0.5f));
        patterns.Add(new SpawnInformation(2, 0.5f));
        patterns.Add(new SpawnInformation(1, 1.0f));
        patterns.Add(new SpawnInformation(1, 1.5f));
        patterns.Add(new SpawnInformation(0, 2f));
        patterns.Add(new SpawnInformation(2, 2f));
        patterns.Add(new SpawnInformation(1, 2.5f));
        patterns.Add(new SpawnInformation(3, 2.5f));
        patterns.Add(new SpawnInformation(0, 3.0f));
        patterns.Add(new SpawnInformation(2, 3.0f));
        return patterns;
    }
}
