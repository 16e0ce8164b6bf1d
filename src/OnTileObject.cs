/*
 * Describes an object placed on a tile by type, drop and vertical position; the two-argument
 * constructor always sets the position to Middle.
 */
using System;

public class OnTileObject
{
    public enum Position
    {
        High,
        Middle,
        Low
    }

    public string Type;
    public string Drop;
    public Position yPos;

    public OnTileObject(string type, string drop)
    {
        this.Type = type;
        this.Drop = drop;
        this.yPos = Position.Middle;
    }

    public OnTileObject(string type, string drop, string yPosition)
    {
        this.Type = type;
        this.Drop = drop;
        this.yPos = EnumParser.Parse(yPosition, Position.Middle);
    }
}
