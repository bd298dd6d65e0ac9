/*
 * Turns a save record into a flat byte array and back with BinaryWriter and BinaryReader. Each
 * field is written in a fixed order, with no header and no field names. FromBytes must read the
 * fields in exactly the order ToBytes writes them. Adding, removing or reordering a field changes
 * the byte layout, and arrays written under the old layout would then be read wrongly.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The save data that PlayServicesManagerOld writes to the cloud and to the backup file, turned into
/// bytes field by field.
/// </summary>
[Serializable]
public class SaveDataBlockOld
{
    public int fuelCollected;
    public int carsKilledRemainder;
    public List<int> carsUnlocked = new List<int>();
    public float highScoreGameTime;
    public bool tutorialComplete;
    public DateTime lastGamePlayDate;
    public uint currentLoginBonus;

    public static byte[] ToBytes(SaveDataBlockOld block)
    {
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write(block.fuelCollected);
            writer.Write(block.carsKilledRemainder);
            // The list is stored as its Count followed by each int, so FromBytes knows how many
            // ints to read. An empty list writes only a zero count.
            writer.Write(block.carsUnlocked.Count);
            foreach (int car in block.carsUnlocked)
            {
                writer.Write(car);
            }
            writer.Write(block.highScoreGameTime);
            writer.Write(block.tutorialComplete);
            // ToBinary packs the ticks and the DateTimeKind into one long, which FromBinary in
            // FromBytes turns back into a date with the same kind.
            writer.Write(block.lastGamePlayDate.ToBinary());
            writer.Write(block.currentLoginBonus);
            writer.Flush();
            return stream.ToArray();
        }
    }

    public static SaveDataBlockOld FromBytes(byte[] data)
    {
        using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
        {
            SaveDataBlockOld block = new SaveDataBlockOld();
            block.fuelCollected = reader.ReadInt32();
            block.carsKilledRemainder = reader.ReadInt32();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                block.carsUnlocked.Add(reader.ReadInt32());
            }
            block.highScoreGameTime = reader.ReadSingle();
            block.tutorialComplete = reader.ReadBoolean();
            block.lastGamePlayDate = DateTime.FromBinary(reader.ReadInt64());
            block.currentLoginBonus = reader.ReadUInt32();
            return block;
        }
    }
}
