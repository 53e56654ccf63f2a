/*
 * A UI Image subclass that adds nothing to Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarzoneImage : Image{

}
