/*
 * A Card with one more sprite renderer, which FlagsLoaderXML fills with the flag's image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagCard : Card
{
    public SpriteRenderer imgContent;    
}
