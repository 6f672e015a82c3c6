/*
 * Keeps a static list of the evacuation zones that the player's account level allows and answers
 * queries on it: the nearest zone position, the nearest squared distance and all positions for the
 * minimap. A zone adds itself in Start if the level check passes; otherwise it deactivates its
 * GameObject. It removes itself in OnDestroy. Entering the trigger from layer 11 opens a yes/no
 * box whose Yes returns the player to base.
 */
using UnityEngine;

public class PlayerEvacuationZone : CachedMonoBehaviour
{
    /// <summary>
    /// Использовать максималку в дополнение к минималке
    /// </summary>
    public bool UseMaxLevel;
    /// <summary>
    /// Лист всех зон выхода, уже выполняющихся и проходящих проверки
    /// </summary>
    private static BetterList<PlayerEvacuationZone> evacuationZonesList = new BetterList<PlayerEvacuationZone>();
    /// <summary>
    /// Compares squared distances, so no square root is needed; the strict comparison keeps the
    /// earlier zone on ties.
    /// </summary>
    public static Vector3? GetClosestToPlayer()
    {
        if (evacuationZonesList.size == 0)
            return null;
        
        var result = evacuationZonesList[0].CachedTransform.position;
        var currentPosition = FPSPlayer.Instance.CachedTransform.position;
        var curSqrDist = (result - currentPosition).sqrMagnitude;
        for (int i = 1; i < evacuationZonesList.size; i++)
        {
            var checkedPosition = evacuationZonesList[i].CachedTransform.position;
            var checkedSqrDist = (checkedPosition - currentPosition).sqrMagnitude;
            if (checkedSqrDist < curSqrDist)
            {
                curSqrDist = checkedSqrDist;
                result = checkedPosition;
            }
        }

        return result;
    }

    public static bool GetSquareDistanceToNearestZone(out float sqrDistance)
    {
        // Set before the early return because an out parameter must be assigned on every path.
        sqrDistance = float.PositiveInfinity;
        if (evacuationZonesList.size == 0)
            return false;
        var currentPosition = FPSPlayer.Instance.CachedTransform.position;
        for (int i = 0; i < evacuationZonesList.size; i++)
        {
            var checkedComponent = evacuationZonesList.buffer[i];
            var checkedSqrDist = (checkedComponent.CachedTransform.position - currentPosition).sqrMagnitude;
            if (checkedSqrDist < sqrDistance)
                sqrDistance = checkedSqrDist;
        }
        return true;

    }
    /// <summary>
    /// Минимальный уровень игрока для выхода
    /// </summary>
    public int MinLevel = -1;
    /// <summary>
    /// Максимальный уровень игрока для выхода
    /// </summary>
    public int MaxLevel = 10;

    /// <summary>
    /// Получить массив лейблов минимапы со всех бункеров
    /// </summary>
    public static void GetMiniMapEvacuationZonePositions(ref BetterList<Vector3> positionsList)
    {
        // Cleared first, so the caller's list ends up holding exactly the current zone positions.
        positionsList.Clear();
        for (int i = 0; i < evacuationZonesList.size; i++)
        {
            var evacZone = evacuationZonesList.buffer[i];
            positionsList.Add(evacZone.CachedTransform.position);
        }
    }
    /// <summary>
    /// При спавне зоны делает ряд проверок
    /// </summary>
    private void Start()
    {
        var level = GameClient.player.Account.Level;
        // MinLevel is inclusive, and MaxLevel is exclusive and only checked when UseMaxLevel is
        // set; with 5 and 10, levels 5 to 9 register and level 10 does not.
        if (level >= MinLevel && (!UseMaxLevel || level < MaxLevel))
        {
            evacuationZonesList.Add(this);
        }
        else
        {
            this.CachedGameObject.SetActive(false);
        }
    }
    /// <summary>
    /// При удалении зоны удаляет её из списка
    /// </summary>
    private void OnDestroy()
    {
        // Keeps destroyed zones out of the static list that the query methods walk.
        evacuationZonesList.Remove(this);
    }
    /// <summary>
    /// Если игрок прошёл проверки, то просит его подтвердить эвакуацию
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 11)
        {
            var settings = new UIMessageBoxSettings();
            settings.Mode = UIMessageBox.Modes.YES_NO;
            settings.Message = Locale.Instance.Get("UI/EvacuationProposal");
            settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
            settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
            // Runs only on Yes: debuffs are cleared and helper data is saved before ReturnToBase.
            settings.OnRightButtonClick = delegate
            {
                GameClient.player.PlayerData.myDebuffsController.ClearDebuffs(false);
                FPSPlayer.Instance.SaveHelperData();
                FPSPlayer.Instance.ReturnToBase();
            };
            UIMessageBox.Show(settings);
        }
    }
}
