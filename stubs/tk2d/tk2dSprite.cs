// Stand-in for the 2D Toolkit sprite plug-in: tk2dSprite, a sprite from a collection (see tk2dBaseSprite).
public class tk2dSprite : tk2dBaseSprite
{
}
