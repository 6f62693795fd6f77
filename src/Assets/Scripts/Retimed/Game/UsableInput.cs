/*
 * Packs one player's input into two 64-bit words and unpacks them again. Game data holds eight
 * flags in bits 0-7, MoveDirection + 1 in bits 8-9, and the aiming and move angles as 24-bit
 * signed fields at bits 10 and 34. UI data holds nine flags in bits 0-8 and MouseIndex + 1 in bits
 * 16-31. Angles lose their low 8 raw bits in the round trip.
 */
using Photon.Deterministic;

public struct UsableInput
{
    private const int ANGLE_BITS = 24;
    private const int ANGLE_SHIFT = 8;
    /// <summary>
    /// 24 one bits; an angle keeps raw bits 8 to 31 of its fixed-point value.
    /// </summary>
    private const ulong ANGLE_MASK = (1UL << ANGLE_BITS) - 1;

    public bool AimingAboveThreshold;
    public FP AimingAngle;
    public bool MoveAngleAboveThreshold;
    public sbyte MoveDirection;
    public FP MoveAngle;
    public bool Ducking;
    public bool Slide;
    public bool Jump;
    public bool Dash;
    public bool Fire;
    public bool ControllerMode;

    public bool MouseMoved;
    public int MouseIndex;
    public bool Confirm;
    public bool NavigateRight;
    public bool NavigateLeft;
    public bool NavigateUp;
    public bool NavigateDown;
    public bool Abort;
    public bool ActionTop1;
    public bool ActionTop2;

    public ulong EncodeGameData()
    {
        ulong data = Bits(AimingAboveThreshold, MoveAngleAboveThreshold, Ducking, Slide, Jump, Dash, Fire, ControllerMode);
        // Offset by one, so -1, 0 and 1 fit in two bits as 0, 1 and 2.
        data |= (ulong)(MoveDirection + 1 & 3) << 8;
        data |= EncodeAngle(AimingAngle) << 10;
        // The shift is 10 + ANGLE_BITS = 34, since + binds tighter than <<.
        data |= EncodeAngle(MoveAngle) << 10 + ANGLE_BITS;
        return data;
    }

    public ulong EncodeUIData()
    {
        ulong data = Bits(MouseMoved, Confirm, NavigateRight, NavigateLeft, NavigateUp, NavigateDown, Abort, ActionTop1, ActionTop2);
        // MouseIndex -1 is stored as 0; only 16 bits are kept, so the index must be at most 65534.
        data |= (ulong)(ushort)(MouseIndex + 1) << 16;
        return data;
    }

    public static UsableInput Decode(ulong gameData, ulong uiData)
    {
        return new UsableInput
        {
            AimingAboveThreshold = Bit(gameData, 0),
            MoveAngleAboveThreshold = Bit(gameData, 1),
            Ducking = Bit(gameData, 2),
            Slide = Bit(gameData, 3),
            Jump = Bit(gameData, 4),
            Dash = Bit(gameData, 5),
            Fire = Bit(gameData, 6),
            ControllerMode = Bit(gameData, 7),
            MoveDirection = (sbyte)((int)(gameData >> 8 & 3) - 1),
            AimingAngle = DecodeAngle(gameData >> 10),
            MoveAngle = DecodeAngle(gameData >> 10 + ANGLE_BITS),
            MouseMoved = Bit(uiData, 0),
            Confirm = Bit(uiData, 1),
            NavigateRight = Bit(uiData, 2),
            NavigateLeft = Bit(uiData, 3),
            NavigateUp = Bit(uiData, 4),
            NavigateDown = Bit(uiData, 5),
            Abort = Bit(uiData, 6),
            ActionTop1 = Bit(uiData, 7),
            ActionTop2 = Bit(uiData, 8),
            MouseIndex = (ushort)(uiData >> 16) - 1
        };
    }

    /// <summary>
    /// Sets bit i for each true argument, in argument order.
    /// </summary>
    private static ulong Bits(params bool[] values)
    {
        ulong data = 0;
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i])
            {
                data |= 1UL << i;
            }
        }

        return data;
    }

    private static bool Bit(ulong data, int index) => (data >> index & 1) != 0;

    private static ulong EncodeAngle(FP angle) => (ulong)(angle.RawValue >> ANGLE_SHIFT) & ANGLE_MASK;

    private static FP DecodeAngle(ulong data)
    {
        // Sign-extends the 24-bit field (0xFFFFFF becomes -1), then shifts back to scale: raw 1000
        // encodes as 3 and decodes to 768.
        long raw = (long)(data & ANGLE_MASK);
        if ((raw & 1L << ANGLE_BITS - 1) != 0)
        {
            raw -= 1L << ANGLE_BITS;
        }

        return FP.FromRaw(raw << ANGLE_SHIFT);
    }
}
