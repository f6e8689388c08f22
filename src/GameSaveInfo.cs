/*
 * Holds a compact summary of a saved game: the current player's name, life, fame, appearance and
 * generation, plus run-wide totals. SetValues copies these from a live GameManager, Save writes
 * them to a binary stream and Load reads them back in exactly the same field order. The byte
 * layout is defined only by the paired order of Save and Load, so any field added or reordered in
 * one must be mirrored in the other.
 */
using System.IO;
using UnityEngine;

public class GameSaveInfo
{
    public string Name { get; set; }
    public short RemainingLife { get; set; }
    public int Fame { get; set; }
    public short CurrentGeneration { get; set; }
    public sbyte[] PlayerRigIndices { get; set; }
    public Color32[] PlayerRigColors { get; set; }
    public short TotalYears { get; set; }
    public int TotalFame { get; set; }
    public int TotalMoney { get; set; }
    public short TotalKills { get; set; }
    public short TotalBuilt { get; set; }
    public short TotalQuests { get; set; }

    /// <summary>
    /// Float division before rounding keeps the fraction, e.g. TotalFame 250 over CurrentGeneration
    /// 3 gives 83.33, rounded to 83.
    /// </summary>
    public int AverageFame
    {
        get { return Mathf.RoundToInt((float)TotalFame / CurrentGeneration); }
    }

    /// <summary>
    /// Narrows several int counters from GameManager to short with unchecked casts, so the stored
    /// totals take the low 16 bits of the source values.
    /// </summary>
    public void SetValues(GameManager gameManager)
    {
        Player player = gameManager.Player;
        Name = player.Name;
        RemainingLife = (short)player.Life.RemainingLife;
        Fame = player.Fame;
        CurrentGeneration = (short)gameManager.CurrentGeneration;
        PlayerRigIndices = player.Rig.GetIndices();
        PlayerRigColors = player.Rig.GetColors();
        TotalYears = (short)gameManager.CurrentYear;
        TotalFame = gameManager.TotalFame;
        TotalMoney = gameManager.TotalMoney;
        TotalKills = (short)gameManager.TotalKills;
        TotalBuilt = (short)gameManager.TotalBuilt;
        TotalQuests = (short)gameManager.TotalQuests;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(Name);
        writer.Write(RemainingLife);
        writer.Write(Fame);
        // Generation is stored in one byte, so only 0 to 255 round-trip through Load.
        writer.Write((byte)CurrentGeneration);
        // The count is a single byte shared by both rig arrays; PlayerRigColors must have at least
        // this many entries or the colour loop throws.
        byte rigPiecesCount = (byte)PlayerRigIndices.Length;
        writer.Write(rigPiecesCount);
        for (int i = 0; i < rigPiecesCount; i++)
            writer.Write(PlayerRigIndices[i]);
        // All indices are written first and then all colours, not interleaved; Load reads them in
        // that same grouping.
        for (int i = 0; i < rigPiecesCount; i++)
            SaveLoadManager.Write(writer, PlayerRigColors[i], false);
        writer.Write(TotalYears);
        writer.Write(TotalFame);
        writer.Write(TotalMoney);
        writer.Write(TotalKills);
        writer.Write(TotalBuilt);
        writer.Write(TotalQuests);
    }

    public void Load(BinaryReader reader)
    {
        Name = reader.ReadString();
        RemainingLife = reader.ReadInt16();
        Fame = reader.ReadInt32();
        CurrentGeneration = reader.ReadByte();
        int rigPiecesCount = reader.ReadByte();
        PlayerRigIndices = new sbyte[rigPiecesCount];
        for (int i = 0; i < rigPiecesCount; i++)
            PlayerRigIndices[i] = reader.ReadSByte();
        PlayerRigColors = new Color32[rigPiecesCount];
        for (int i = 0; i < rigPiecesCount; i++)
            PlayerRigColors[i] = SaveLoadManager.ReadColor32(reader, false);
        TotalYears = reader.ReadInt16();
        TotalFame = reader.ReadInt32();
        TotalMoney = reader.ReadInt32();
        TotalKills = reader.ReadInt16();
        TotalBuilt = reader.ReadInt16();
        TotalQuests = reader.ReadInt16();
    }
}
