/*
 * Builds a random dungeon from block prefabs joined door to door. Awake retries
 * DungeonGenerator.Init up to TriesLimit times and clears partial output between tries. Init
 * places the single-door entrance block at the generator's origin. It then walks the growing
 * usedBlocks list in order and fills each block's free entrances with a weighted random prefab,
 * and DungeonBlock.GetFreeEntranceChecked tests each candidate door against every placed block
 * through TestBlock. DungeonEntranceData turns a door's corner points into a rotation and a
 * center, and AllignDoorPosition uses them to put the chosen door of a new clone onto the open
 * door it joins.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Dungeons
{
    /// <summary>
    /// Parallel lists for the doors of a candidate that land on free doors of already placed
    /// blocks: blocks[k] is the placed block, entrances[k] is its entrance number and
    /// myEntrances[k] is the value to lock on the new block, so all three grow together.
    /// </summary>
    public class Dependency
    {
        [NonSerialized]
        public List<DungeonBlock> blocks = new List<DungeonBlock>();
        [NonSerialized]
        public List<int> entrances = new List<int>();
        [NonSerialized]
        public List<int> myEntrances = new List<int>();
    }

    /// <summary>
    /// One door of a block, given by three corner points in the block's own space; the bottom edge
    /// from LeftBot to RightBot is the door's right direction, and LeftBot to LeftTop is its up
    /// direction.
    /// </summary>
    [Serializable]
    public class DungeonEntranceData
    {
        [NonSerialized]
        [HideInInspector]
        public bool IsFree = true;

        public Vector3 LeftTopCorner = Vector3.one;
        public Vector3 LeftBotCorner = Vector3.zero;
        public Vector3 RightBotCorner = Vector3.one / 2;

        public Color GizmoColor = Color.cyan;

        /// <summary>
        /// Returns the rotation that first turns the door's right edge onto right and then spins
        /// about right until the door's up edge points along up. FromToRotation handles the first
        /// step; Acos of the dot product gives an unsigned angle, so the sign check after applying
        /// it picks the direction.
        /// </summary>
        public Quaternion RotateFacing(Vector3 right, Vector3 up)
        {
            Vector3 realRight = (RightBotCorner - LeftBotCorner).normalized;
            Quaternion turnAngleRight = Quaternion.FromToRotation(realRight, right);
            Vector3 realUp = turnAngleRight * (LeftTopCorner - LeftBotCorner).normalized;
            float angle = Vector3.Dot(realUp, up);
            float turnAngleUp;
            // Rounding can push a dot product of unit vectors past 1 in magnitude, where Acos
            // would give NaN, so both ends are treated as no turn here and the opposite case is
            // caught below.
            if (Mathf.Abs(angle) >= 1f)
                turnAngleUp = 0f;
            else
                turnAngleUp = Mathf.Acos(angle) * Mathf.Rad2Deg;
            Quaternion turnUp = Quaternion.AngleAxis(turnAngleUp, right);
            // Example: if realUp already equals -up, the dot is -1, turnAngleUp is 0 and turnUp is
            // identity, so the dot is still negative and a 180 degree turn about right is used
            // instead.
            if (Vector3.Dot(turnUp * realUp, up) < 0)
            {
                if (turnAngleUp == 0)
                    turnUp = Quaternion.AngleAxis(180, right);
                else
                    turnUp = Quaternion.AngleAxis(-turnAngleUp, right);
            }
            return turnUp * turnAngleRight;
        }

        /// <summary>
        /// Door center as the midpoint of the LeftTop to RightBot diagonal, rotated but not
        /// translated; with the default corners it is (0.75, 0.75, 0.75) before rotation.
        /// </summary>
        public Vector3 MyCenter(Quaternion curRotation)
        {
            return (curRotation * (LeftTopCorner + RightBotCorner)) / 2;
        }

        /// <summary>
        /// Unit right direction of the door after rotation; callers negate it so that a new door
        /// faces the open one.
        /// </summary>
        public Vector3 MyRight(Quaternion curRotation)
        {
            return (curRotation * (RightBotCorner - LeftBotCorner)).normalized;
        }
    }

    /// <summary>
    /// A placeable piece of dungeon. Init must run before FreeEntrances is used; candidates are
    /// tested as prefabs and, once chosen, are cloned and initialized again.
    /// </summary>
    public class DungeonBlock : CachedMonoBehaviour
    {
        /// <summary>
        /// Indices into Entrances that are not yet joined or locked; null until Init.
        /// </summary>
        [NonSerialized]
        public List<int> FreeEntrances;
        public List<DungeonEntranceData> Entrances = new List<DungeonEntranceData>();
        /// <summary>
        /// Largest extent of the renderer bounds, treated as the block's diameter in TestBlock; 10
        /// until Init.
        /// </summary>
        [NonSerialized]
        float size = 10;
        /// <summary>
        /// Rotation set by AllignDoorPosition, used to turn entrance offsets into the generator's
        /// space.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public Quaternion curRotation = Quaternion.identity;

        /// <summary>
        /// Marks every entrance free and measures size; calling it again resets any locked
        /// entrances.
        /// </summary>
        public void Init()
        {
            FreeEntrances = new List<int>();
            for (int i = 0; i < Entrances.Count; ++i)
                FreeEntrances.Add(i);

            Vector3 Size = renderer.bounds.size;
            size = Mathf.Max(Size.x, Size.y, Size.z);
        }

        /// <summary>
        /// Removes a random free entrance from the list and returns its data, so the door counts as
        /// used from here on even if no block is then found for it.
        /// </summary>
        public DungeonEntranceData GetFreeEntrance()
        {
            int num = Useful.RandomRange(0, FreeEntrances.Count - 1);
            int front = FreeEntrances[num];
            FreeEntrances.RemoveAt(num);
            return Entrances[front];
        }

        /// <summary>
        /// Picks a random entrance of this block, usually a prefab, that could join entrance on the
        /// placed block, and returns its index. DependsOn receives the other free doors the
        /// placement would land on. When no entrance fits, it returns null and DependsOn is null.
        /// </summary>
        public int? GetFreeEntranceChecked(List<DungeonBlock> blocks, DungeonBlock block, DungeonEntranceData entrance, out Dependency DependsOn)
        {
            // in case Init was not called before use
            if (FreeEntrances == null || FreeEntrances.Count == 0)
                Init();
            List<int> posibleEntrances = new List<int>();
            List<Dependency> dependencies = new List<Dependency>();

            for (int i = 0; i < FreeEntrances.Count; ++i)
            {
                Dependency currentDependency = new Dependency();
                DungeonEntranceData currentEntrance = Entrances[FreeEntrances[i]];
                // Turns the candidate door to face opposite the open door's right and slides the
                // block so both door centers meet, as AllignDoorPosition later does on the clone.
                Quaternion currentRotation = currentEntrance.RotateFacing(-entrance.MyRight(block.curRotation), Vector3.up);
                Vector3 currentPosition = block.CachedTransform.localPosition + entrance.MyCenter(block.curRotation) - currentEntrance.MyCenter(currentRotation);
                // Stays true only while TestBlock accepts each other placed block; the block being
                // extended is skipped because the candidate touches it by design.
                bool collision = true;
                for (int j = 0; j < blocks.Count; j++)
                    if (blocks[j] != block)
                    {
                        int? dependency = null, selfDependency = null;
                        if (!TestBlock(currentPosition, currentRotation, currentEntrance, blocks[j], ref dependency, ref selfDependency))
                        {
                            collision = false;
                            break;
                        }
                        if (dependency.HasValue)
                        {
                            currentDependency.blocks.Add(blocks[j]);
                            currentDependency.entrances.Add(dependency.Value);
                            currentDependency.myEntrances.Add(selfDependency.Value);
                        }
                    }
                if (collision)
                {
                    posibleEntrances.Add(FreeEntrances[i]);
                    dependencies.Add(currentDependency);
                }
            }
            if (posibleEntrances.Count == 0)
            {
                DependsOn = null;
                return null;
            }
            // Every fitting entrance has an equal chance, and the matching Dependency is kept at
            // the same index.
            int num = Useful.RandomRange(0, posibleEntrances.Count - 1);
            DependsOn = dependencies[num];
            return posibleEntrances[num];

        }

        /// <summary>
        /// Locks entrance num and returns it; used for the door that joins the parent block.
        /// </summary>
        public DungeonEntranceData GetEntranceByNum(int num)
        {
            FreeEntrances.Remove(num);
            return Entrances[num];
        }

        /// <summary>
        /// Returns false when num was not free.
        /// </summary>
        public bool JustLockEntrance(int num)
        {
            return FreeEntrances.Remove(num);
        }

        /// <summary>
        /// Decides whether this block, placed at position and rotation, can sit beside testBlock;
        /// true means it fits. Centers farther apart than the mean size plus 0.5 never touch, and
        /// centers closer than the mean size minus 0.5 overlap. Example with both sizes 10: a
        /// distance over 10.5 passes, one under 9.5 fails, and only the band between is checked
        /// door by door.
        /// </summary>
        public bool TestBlock(Vector3 position, Quaternion rotation, DungeonEntranceData entrance, DungeonBlock testBlock, ref int? dependency, ref int? selfDependency)
        {
            float distanceTollerance = (size + testBlock.size + 1) / 2;
            if ((position - testBlock.CachedTransform.localPosition).magnitude > distanceTollerance)
                return true;
            if ((position - testBlock.CachedTransform.localPosition).magnitude < (size + testBlock.size - 1) / 2)
                return false;

            bool res = true;

            // A free door of testBlock that is closer to this block's center than the overlap
            // distance would be walled off, so the placement is refused unless a dependency is
            // found below.
            for (int i = 0; i < testBlock.FreeEntrances.Count; ++i)
            {
                DungeonEntranceData testEntrance = testBlock.Entrances[testBlock.FreeEntrances[i]];
                if ((position - testBlock.CachedTransform.localPosition - testEntrance.MyCenter(testBlock.curRotation)).magnitude < (size + testBlock.size - 1) / 2)
                    res = false;
            }
            for (int i = 0; i < FreeEntrances.Count; ++i)
            {
                DungeonEntranceData currentEntrance = Entrances[FreeEntrances[i]];
                Vector3 currentPosition = position + currentEntrance.MyCenter(rotation);

                // Any other door of this block that reaches testBlock must meet one of testBlock's
                // free doors within 0.2 units. Such a match is recorded and accepted at once;
                // otherwise the door would open into a wall.
                if (currentEntrance != entrance && (currentPosition - testBlock.CachedTransform.localPosition).magnitude <= distanceTollerance)
                {
                    res = false;
                    for (int j = 0; j < testBlock.FreeEntrances.Count; ++j)
                    {
                        DungeonEntranceData testEntrance = testBlock.Entrances[testBlock.FreeEntrances[j]];
                        if ((currentPosition - testBlock.CachedTransform.localPosition - testEntrance.MyCenter(testBlock.curRotation)).magnitude < 0.2f)
                        {
                            dependency = testBlock.FreeEntrances[j];
                            selfDependency = i;
                            return true;
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Returns entrance num to the free list only when it is below Entrances.Count and not
        /// already there, so the list holds no duplicates.
        /// </summary>
        public void SetEntranceEmpty(int num)
        {
            if (num < Entrances.Count && (FreeEntrances.IndexOf(num) < 0))
                FreeEntrances.Add(num);
        }
    }

    /// <summary>
    /// Trigger at a dungeon door that moves whatever enters it to RelatedTransform's position plus
    /// Offset. Objects on layer 11 go through FPSPlayer.Instance.TeleportToPosition, while others
    /// have their transform moved directly. Nothing happens while RelatedTransform is null.
    /// </summary>
    public class DungeonEnterExit : MonoBehaviour
    {
        public Transform RelatedTransform;
        public Vector3 Offset;

        private void OnTriggerEnter(Collider col)
        {
            if (RelatedTransform != null)
            {
                if (col.gameObject.layer == 11)
                    FPSPlayer.Instance.TeleportToPosition(RelatedTransform.position + Offset);
                else
                    col.transform.position = RelatedTransform.position + Offset;
            }
        }
    }

    public class DungeonGenerator : CachedMonoBehaviour
    {
        /// <summary>
        /// Prefab for the first block; Init requires it to have exactly one entrance and a
        /// DungeonEnterExit component.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public DungeonBlock EntranceBlock;

        public Transform RelatedEnterExit;

        /// <summary>
        /// Clones placed in the current attempt, in placement order; Clear destroys them.
        /// </summary>
        [NonSerialized]
        protected List<DungeonBlock> usedBlocks;
        /// <summary>
        /// Weights[i] is the chance weight of PossibleBlocks[i], so Weights must not be longer than
        /// PossibleBlocks.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public List<DungeonBlock> PossibleBlocks = new List<DungeonBlock>();
        [SerializeField]
        [HideInInspector]
        public List<float> Weights = new List<float>();

        [NonSerialized]
        protected float SumWeight;

        /// <summary>
        /// Total weight of the stocks, the prefabs with exactly one entrance, whose indices Stocks
        /// holds; placing one closes a branch.
        /// </summary>
        [NonSerialized]
        protected float SumStocksWeight;
        [NonSerialized]
        protected List<int> Stocks = new List<int>();

        /// <summary>
        /// Below MinimumBlocks only blocks that are not stocks are drawn, and from BlocksLimit on
        /// only stocks are drawn, which lets generation finish.
        /// </summary>
        public int MinimumBlocks = 5;
        public int BlocksLimit = 10;
        public Vector3 Offset = Vector3.zero;
        private const int TriesLimit = 5;

        /// <summary>
        /// Clear does nothing on the first call, since usedBlocks is still null.
        /// </summary>
        public void Awake()
        {
            Clear();
            int i = 0;
            for (; i < TriesLimit; ++i)
            {
                if (Init())
                    break;
                else
                    Clear();
            }
            if (i >= TriesLimit)
                Debug.LogError("Dungeon generation failed after " + i + " tries");
        }

        /// <summary>
        /// Weighted draw: each normalized weight is subtracted from a uniform value in [0,1] until
        /// it reaches zero, and getStocks takes precedence over NoStocks. Example with weights 1
        /// and 3 and value 0.5: 0.5 - 0.25 = 0.25, then 0.25 - 0.75 &lt; 0, so block 1 is returned.
        /// The final return covers float rounding that leaves value just above zero.
        /// </summary>
        public DungeonBlock RandPosBlock(bool getStocks, bool NoStocks)
        {
            float value = UnityEngine.Random.value;
            if (!getStocks)
                if (NoStocks)
                {
                    // Renormalizes over the non-stock blocks only.
                    float NewSumWeight = SumWeight - SumStocksWeight;
                    for (int i = 0; i < Weights.Count; ++i)
                        if (!Stocks.Contains(i))
                        {
                            value -= Weights[i] / NewSumWeight;
                            if (value <= 0)
                                return PossibleBlocks[i];
                        }
                    return PossibleBlocks[PossibleBlocks.Count - 1];
                }
                else
                {
                    for (int i = 0; i < Weights.Count; ++i)
                    {
                        value -= Weights[i] / SumWeight;
                        if (value <= 0)
                            return PossibleBlocks[i];
                    }
                    return PossibleBlocks[PossibleBlocks.Count - 1];
                }
            else
            {
                for (int i = 0; i < Stocks.Count; ++i)
                {
                    value -= Weights[Stocks[i]] / SumStocksWeight;
                    if (value <= 0)
                        return PossibleBlocks[Stocks[i]];
                }
                return PossibleBlocks[Stocks[Stocks.Count - 1]];
            }
        }

        public bool Init()
        {
            if (EntranceBlock == null || EntranceBlock.Entrances.Count != 1)
            {
                Debug.Log("Bad dungeon entrance block: Contains too much entrances at " + name);
                return false;
            }
            if (PossibleBlocks.Count == 0)
            {
                Debug.Log("Dungeon does not have any blocks to generate at " + name);
                return false;
            }
            // Sums and the stock list are rebuilt on every try, so a retry starts fresh.
            SumWeight = 0;
            SumStocksWeight = 0;
            Stocks.Clear();
            for (int i = 0; i < Weights.Count; ++i)
            {
                SumWeight += Weights[i];
                if (PossibleBlocks[i].Entrances.Count == 1)
                {
                    SumStocksWeight += Weights[i];
                    Stocks.Add(i);
                }
            }
            // Stocks must exist, because RandPosBlock divides by SumStocksWeight once BlocksLimit
            // is reached.
            if (Stocks.Count == 0 || SumStocksWeight <= 0)
            {
                Debug.LogError("There are no possible stocks, dungeon won't be built");
                return false;
            }
            usedBlocks = new List<DungeonBlock>();
            DungeonBlock nBlock = ((DungeonBlock)Instantiate(EntranceBlock));
            // Puts the entrance door's center at the generator's origin with its right along +x.
            nBlock.curRotation = AllignDoorPosition(Vector3.zero, Vector3.right, nBlock.CachedTransform, nBlock.Entrances[0]);
            usedBlocks.Add(nBlock);
            nBlock.Init();
            var dungeonEnterExit = nBlock.GetComponent<DungeonEnterExit>();
            dungeonEnterExit.Offset = Offset;
            dungeonEnterExit.RelatedTransform = RelatedEnterExit;

            // Counts open doors: each placement closes one and adds the clone's remaining free
            // ones.
            int FreeSpots = 1;
            // usedBlocks grows inside this loop, so newly placed blocks are visited later in
            // order, breadth first; the walk ends when every placed block has run out of free
            // entrances.
            for (int i = 0; i < usedBlocks.Count; ++i)
            {
                nBlock = usedBlocks[i];
                while (nBlock.FreeEntrances.Count > 0)
                {
                    DungeonEntranceData CurrentEntrance = nBlock.GetFreeEntrance();
                    int currentUsedBlocks = usedBlocks.Count;
                    // The block count alone chooses between stocks only, no stocks, or any block.
                    DungeonBlock randPosBlockInstance = RandPosBlock((currentUsedBlocks >= BlocksLimit), (currentUsedBlocks < MinimumBlocks));
                    int tryAnotherEntranceCounter = 0;
                    Dependency DependsOn;

                    int? val = randPosBlockInstance.GetFreeEntranceChecked(usedBlocks, nBlock, CurrentEntrance, out DependsOn);
                    // Allows up to six redraws. From the fifth redraw (counter 4) only stocks are
                    // drawn, since they have no other doors that could clash in TestBlock.
                    while ((!val.HasValue) && (tryAnotherEntranceCounter < 6))
                    {
                        randPosBlockInstance = RandPosBlock((usedBlocks.Count >= BlocksLimit || tryAnotherEntranceCounter >= 4), (currentUsedBlocks < MinimumBlocks));
                        ++tryAnotherEntranceCounter;
                        val = randPosBlockInstance.GetFreeEntranceChecked(usedBlocks, nBlock, CurrentEntrance, out DependsOn);
                    }
                    if (!val.HasValue)
                    {
                        // Last resort: weighted draws without replacement over all prefabs, so
                        // each one is tried at most once until one fits or all the weight is used
                        // up.
                        List<int> posibleBlocks = new List<int>();
                        List<float> posibleWeights = new List<float>();
                        float sum = 0;
                        for (int j = 0; j < PossibleBlocks.Count; ++j)
                        {
                            posibleBlocks.Add(j);
                            posibleWeights.Add(Weights[j]);
                            sum += Weights[j];
                        }
                        while ((!val.HasValue) && (sum > 0 && posibleWeights.Count > 0))
                        {
                            float value = UnityEngine.Random.value;
                            for (int j = 0; j < posibleWeights.Count; ++j)
                            {
                                value -= (posibleWeights[j]) / sum;
                                // The small margin lets a draw end despite rounding; if value
                                // stays above it after the loop, the while draws again.
                                if (value <= 0.0001f)
                                {
                                    randPosBlockInstance = PossibleBlocks[posibleBlocks[j]];
                                    val = randPosBlockInstance.GetFreeEntranceChecked(usedBlocks, nBlock, CurrentEntrance, out DependsOn);
                                    sum -= posibleWeights[j];
                                    posibleBlocks.RemoveAt(j);
                                    posibleWeights.RemoveAt(j);
                                    break;
                                }
                            }
                        }
                        if (!val.HasValue)
                        {
                            Debug.LogError("Failed to create a dungeon at " + name + " at " + nBlock.name + " : " + i + " even after full bruteforce");
                            return false;
                        }
                    }

                    // The prefab only served as a candidate; the clone gets its own Init, which
                    // resets its free list and size.
                    randPosBlockInstance = ((DungeonBlock)Instantiate(randPosBlockInstance));
                    randPosBlockInstance.Init();
                    // val was chosen by the same test on the prefab, and the clone's Init keeps
                    // the same entrance indices.
                    DungeonEntranceData entrance = randPosBlockInstance.GetEntranceByNum(val.Value);
                    // Joins the clone's door to the open door, with the same center and facing the
                    // opposite way.
                    randPosBlockInstance.curRotation = AllignDoorPosition(nBlock.CachedTransform.localPosition + CurrentEntrance.MyCenter(nBlock.curRotation), -CurrentEntrance.MyRight(nBlock.curRotation), randPosBlockInstance.CachedTransform, entrance);
                    FreeSpots = FreeSpots - 1 + randPosBlockInstance.FreeEntrances.Count;
                    // Doors the clone lands on are locked on both blocks, so neither is filled
                    // later.
                    for (int j = 0; j < DependsOn.blocks.Count; ++j)
                    {
                        DependsOn.blocks[j].JustLockEntrance(DependsOn.entrances[j]);
                        randPosBlockInstance.JustLockEntrance(DependsOn.myEntrances[j]);
                    }
                    usedBlocks.Add(randPosBlockInstance);
                }
            }
            return true;
        }

        /// <summary>
        /// Destroys every placed clone and empties usedBlocks.
        /// </summary>
        public void Clear()
        {
            if (usedBlocks != null)
                while (usedBlocks.Count > 0)
                {
                    Destroy(usedBlocks[0].CachedGameObject);
                    usedBlocks.RemoveAt(0);
                }
        }

        /// <summary>
        /// Parents trans to the generator, so all positions here are local to it. It then rotates
        /// door so its right matches right and moves trans so the door center lands on position,
        /// and returns the rotation for curRotation.
        /// </summary>
        public Quaternion AllignDoorPosition(Vector3 position, Vector3 right, Transform trans, DungeonEntranceData door)
        {
            trans.parent = CachedTransform;
            Quaternion rot = door.RotateFacing(right, Vector3.up);
            trans.localRotation = rot;
            trans.localPosition = position - door.MyCenter(rot);
            return rot;
        }
    }
}
