using UnityEngine;
using Model;

// 演出上必要な役割
public class PopIcon : IconEffect
{
}
