using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Plays the special event scenes: the camera goes to the event's place, a sound plays and, the
/// first time an event of its kind happens, a message tells what it means. Each DoEvent ends with
/// ActionComplete, and so does the new-generation action.
/// </summary>
public class SpecialEventManager : MonoBehaviour, IActionable
{
    public enum SpecialEventType
    {
        SpiritStatue,
        CaveOfLegend,
        Eruption,
        Kingdom,
        Airship1
    }

    public event Action<IActionable> ActionComplete;

    // The kinds of event already shown, saved from file version 2 on.
    private List<SpecialEventType> _shownEvents = new List<SpecialEventType>();

    public bool HasAction()
    {
        return true;
    }

    // The start of a new generation.
    public void DoAction()
    {
        StartCoroutine(DoNewGeneration());
    }

    public void DoEvent(SpecialEventType type, GameObject target)
    {
        StartCoroutine(DoSpecialEvent(type, target));
    }

    private IEnumerator DoNewGeneration()
    {
        GameManager gameManager = GameManager.Instance;
        Player player = gameManager.Player;
        gameManager.ChangeMusicToTheme(GameManager.MusicChangeType.NewGeneration);

        yield return StartCoroutine(DoScene(player.transform.position, string.Format(ScriptLocalization.Get("New Generation"), gameManager.CurrentGeneration),
            string.Format(ScriptLocalization.Get("New Generation Message"), player.Name), MessageBox.GetIcon(player.Gender == Gender.Male ? IconType.Male : IconType.Female)));
        gameManager.GetTechTreeWindow().ReportNewTechnologies();

        ReportActionComplete();
    }

    private IEnumerator DoSpecialEvent(SpecialEventType type, GameObject target)
    {
        switch (type)
        {
            case SpecialEventType.SpiritStatue:
                SoundEffectsController.PlayBossSound(Character.BossType.SpiritStatue);
                break;
            case SpecialEventType.Eruption:
                SoundEffectsController.Play(SoundType.Thunderclap, 1f, 1f);
                break;
            case SpecialEventType.Airship1:
                target = SummonAirship(target.GetComponent<Character>());
                SoundEffectsController.Play(SoundType.StationWhistle, 1f, 1f);
                break;
            default:
                SoundEffectsController.Play(SoundType.Milestone, 1f, 1f);
                break;
        }

        string title = string.Empty;
        string message = string.Empty;
        if (!_shownEvents.Contains(type))
        {
            _shownEvents.Add(type);
            title = ScriptLocalization.Get("SpecialEvent/" + type);
            message = ScriptLocalization.Get("SpecialEvent/" + type + " Message");
        }

        yield return StartCoroutine(DoScene(target.transform.position, title, message, MessageBox.GetIcon(IconType.MessageBasic)));

        ReportActionComplete();
    }

    private IEnumerator DoScene(Vector3 position, string title, string message, Sprite icon)
    {
        GameManager gameManager = GameManager.Instance;
        CameraController cameraController = gameManager.CameraController;
        gameManager.ClosePanels();

        cameraController.PushState();
        cameraController.UseWorldOffset = false;
        cameraController.TargetPosition = position;
        cameraController.TargetSize = 3f;

        if (title.Length > 0)
        {
            gameManager.Toaster.Show(title, message, icon, string.Empty, false);
        }

        yield return new WaitForSeconds(2f);
        yield return cameraController.PopState();
        gameManager.RefreshGUI();
    }

    /// <summary>
    /// Places an airship beside the summoner and links it with an airship waiting for a partner,
    /// or with a new one in another area. Returns the new airship's object, or the summoner's when
    /// there is no room beside it.
    /// </summary>
    private GameObject SummonAirship(Character summoner)
    {
        WorldArea area = summoner.HostWorldArea;
        Airship airship = null;
        List<Node> sides = area.GetNeighbors(summoner.HostNode);
        for (int i = 0; i < sides.Count && airship == null; i++)
        {
            airship = PlaceAirship(sides[i]);
        }

        if (airship == null)
        {
            return summoner.gameObject;
        }

        area.Open(airship.WorldAreaCoords);

        Airship partner = null;
        WorldArea[] areas = GameManager.Instance.World.WorldAreas;
        for (int i = 0; i < areas.Length && partner == null; i++)
        {
            foreach (Airship waiting in areas[i].FindNodes<Airship>())
            {
                if (waiting != airship && waiting.ConnectedAirship == null)
                {
                    partner = waiting;
                    break;
                }
            }
        }

        for (int i = 0; i < areas.Length && partner == null; i++)
        {
            List<Node> ground = areas[i].FindNodes(NodeType.Blank);
            if (areas[i] != area && ground.Count > 0)
            {
                partner = PlaceAirship(ground[UnityEngine.Random.Range(0, ground.Count)]);
            }
        }

        airship.ConnectedAirship = partner;
        return airship.gameObject;
    }

    // An airship takes the place of a node of free ground.
    private Airship PlaceAirship(Node node)
    {
        Airship airship = null;
        if (node.type == NodeType.Blank && node.Characters.Count == 0)
        {
            WorldArea area = node.HostWorldArea;
            Coords coords = node.WorldAreaCoords;
            area.PlaceNode(NodeType.Airship, coords);
            airship = area.GetNodeAt(coords) as Airship;
        }

        return airship;
    }

    private void ReportActionComplete()
    {
        if (ActionComplete != null)
        {
            ActionComplete(this);
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write((byte)_shownEvents.Count);
        for (int i = 0; i < _shownEvents.Count; i++)
        {
            writer.Write((byte)_shownEvents[i]);
        }
    }

    // The version is the save file's; Load reads what Save wrote for that version.
    public void Load(BinaryReader reader, int version)
    {
        _shownEvents.Clear();

        if (version >= 2)
        {
            int count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                _shownEvents.Add((SpecialEventType)reader.ReadByte());
            }
        }
    }
}
