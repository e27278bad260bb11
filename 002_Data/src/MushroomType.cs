/*
 * Mushroom kinds: a crystal one and a random one.
 */
using System;

public enum MushroomType
{
    Crystal,
    Random,
}
