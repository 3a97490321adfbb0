/*
 * Lays road along the x axis from pooled pieces, using nextPos as the placement cursor. Each jump
 * is a run of road pieces followed by a random jump prefab. The build pattern sets how long runs
 * are and how many in a row share a length. SetUp or SetUpFTUE must run first, since they create
 * the pools that all placement relies on.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadSpawner : MonoBehaviour, NeonPlay.IDebugLogType
{
    float speed;

    enum jumpBuildPattern
    {
        tripleShort,
        doubleShort,
        longRoad,
        random
    }

    [SerializeField] GameObject roadPrefab, roadFTUEPrefab;
    [SerializeField] GameObject roadAndLightPrefab;
    [SerializeField] private List<GameObject> jumpPrefabs = new List<GameObject>();
    List<GameObject> roads = new List<GameObject>();
    public List<Jump> activeJumps = new List<Jump>();

    Vector3 roadLength, nextPos = Vector3.zero;

    jumpBuildPattern jumpPattern;

    public bool inFTUE;
    private jumpBuildPattern randomizedPattern;
    private float patternCounter;

    public void SetUp()
    {
        // The cast picks any of the four enum values, including random.
        randomizedPattern = (jumpBuildPattern) Random.Range(0, System.Enum.GetValues(typeof(jumpBuildPattern)).Length);

        PoolManager.poolManager.CreatePool(roadPrefab, 60, transform);
        PoolManager.poolManager.CreatePool(roadAndLightPrefab, 60, transform);

        for (int i = 0; i < jumpPrefabs.Count; i++) {
            // The jump pools share 60 copies by integer division. For example, 4 prefabs get 15
            // each and 7 prefabs get 8 each.
            PoolManager.poolManager.CreatePool(jumpPrefabs[i], 60/jumpPrefabs.Count, transform);
        }

        // A road piece's renderer width is the step length between pieces.
        roadLength = new Vector3(roadPrefab.GetComponent<Renderer>().bounds.size.x, 0, 0);
        
        PoolManager.poolManager.ReuseObject(roadPrefab, -roadLength);

        // nextPos starts at zero and is negated, so pieces land at 0, -L, -2L, -3L and -4L, behind
        // the origin.
        for (int i = 0; i < 5; i++) {
            PoolManager.poolManager.ReuseObject(roadPrefab, -nextPos);
            nextPos += roadLength;
        }

        if (activeJumps.Count == 0) {
            for (int i = 0; i < 4; i++) {
                jumpPattern = jumpBuildPattern.random;
                BuildNextJump();
            }
        }
    }

    public void SetUpFTUE()
    {
        inFTUE = true;
        PoolManager.poolManager.CreatePool(roadPrefab, 60, transform);
        PoolManager.poolManager.CreatePool(roadAndLightPrefab, 60, transform);

        for (int i = 0; i < jumpPrefabs.Count; i++) {
            PoolManager.poolManager.CreatePool(jumpPrefabs[i], 60 / jumpPrefabs.Count, transform);
        }

        roadLength = new Vector3(roadPrefab.GetComponent<Renderer>().bounds.size.x, 0, 0);

        PoolManager.poolManager.ReuseObject(roadPrefab, -roadLength);
        // The tutorial uses its own road pool of 20 and lays 15 pieces ahead from the cursor.
        PoolManager.poolManager.CreatePool(roadFTUEPrefab, 20, transform);

        for (int i = 0; i < 15; i++) {
            ReUseFTUERoad();
        }

        BuildFTUEJump();
    }

    public void Restart()
    {
        PooledObject[] roadPieces = GetComponentsInChildren<PooledObject>();
        // Clearing activeJumps makes the next BuildNextJump start again from the origin.
        activeJumps.Clear();

        foreach (var piece in roadPieces) {
            piece.gameObject.SetActive(false);
        }

        PoolManager.poolManager.ReuseObject(roadPrefab, -roadLength);

        for (int i = 0; i < 4; i++) {
            jumpPattern = jumpBuildPattern.random;
            BuildNextJump();
        }
    }

    private void Update()
    {
        // The pattern is rerolled every frame, so GetNewPattern gets a fresh pick when it needs
        // one.
        randomizedPattern = (jumpBuildPattern)Random.Range(0, System.Enum.GetValues(typeof(jumpBuildPattern)).Length);
    }

    private void GetNewPattern()
    {
        patternCounter = 0;
        // Patterns alternate: any fixed pattern returns to random, and random takes the rerolled
        // pick, which may be random again.
        if (jumpPattern != jumpBuildPattern.random) {
            jumpPattern = jumpBuildPattern.random;
        } else {
            jumpPattern = randomizedPattern;
        }
    }

    public Vector3 SpawnRoadsForContinue(Vector3 startPos)
    {
        for (int i = 0; i < 4; i++) {
            // Fills four lengths behind startPos and returns the point three lengths back.
            PoolManager.poolManager.ReuseObject(roadPrefab, startPos - roadLength*(i+1));
        }
        return startPos - roadLength * 3;
    }

    public void BuildNextJump()
    {
        var roadCount = 8f;

        // Random.Range with ints excludes its upper bound. Random gives 8 to 12 pieces, the short
        // patterns give 5 to 6 per jump for two or three jumps, and longRoad gives 12 to 14.
        if (jumpPattern == jumpBuildPattern.random) {
            roadCount = Random.Range(8, 13);
            GetNewPattern();
        } else if (jumpPattern == jumpBuildPattern.doubleShort) {
            roadCount = Random.Range(5, 7);
            patternCounter++;
            if (patternCounter == 2) {
                GetNewPattern();
            }
        } else if (jumpPattern == jumpBuildPattern.tripleShort) {
            roadCount = Random.Range(5, 7);
            patternCounter++;
            if (patternCounter == 3){
                GetNewPattern();
            }
        } else if (jumpPattern == jumpBuildPattern.longRoad) {
            roadCount = Random.Range(12, 15);
            GetNewPattern();
        }

        if (activeJumps.Count == 0){
            nextPos = Vector3.zero;
        }
        else {
            // A run continues from the end of the last active jump, or from the origin if there is
            // none.
            nextPos = new Vector3(activeJumps[activeJumps.Count-1].jumpEndModel.position.x,0, 0);
        }

        var lightRoad = true;
        // A coin flip chooses the lit or plain piece for the whole run.
        if(Random.Range(0, 2) < 1){
            lightRoad = false;
        }

        for (int i = 0; i < roadCount; i++) {

            if(!lightRoad)
                PoolManager.poolManager.ReuseObject(roadPrefab, nextPos);
            else
                PoolManager.poolManager.ReuseObject(roadAndLightPrefab, nextPos);

            nextPos += roadLength;
        }
        
        PoolManager.poolManager.ReuseObject(jumpPrefabs[Random.Range(0, jumpPrefabs.Count)], nextPos);
    }

    /// <summary>
    /// Outside the tutorial this does nothing. Inside it, each call appends one tutorial piece at
    /// the cursor.
    /// </summary>
    public void ReUseFTUERoad()
    {
        if(inFTUE){
            PoolManager.poolManager.ReuseObject(roadFTUEPrefab, nextPos);
            nextPos += roadLength;
        }

    }

    public void ResetFTUERoad()
    {
        if(inFTUE){
            nextPos = Vector3.zero;
            for (int i = 0; i < 15; i++) {
                ReUseFTUERoad();
            }
        }

    }

    void BuildFTUEJump()
    {
        // The jump is parked far away until SpawnRiggedJump moves activeJumps[0] into place, so
        // that list must be non-empty by then.
        PoolManager.poolManager.ReuseObject(jumpPrefabs[Random.Range(0, jumpPrefabs.Count)], -roadLength*100); // far off screen
    }

    public void SpawnRiggedJump()
    {
        // The rigged jump is placed at the cursor, and normal generation continues from its end.
        activeJumps[0].transform.position = nextPos;
        nextPos = new Vector3(activeJumps[0].jumpEndModel.position.x,0, 0);
        SpawnNormalRoads();
    }

    void SpawnNormalRoads()
    {
        for (int i = 0; i < 4; i++) {
            jumpPattern = jumpBuildPattern.random;
            BuildNextJump();
        }
    }
}
