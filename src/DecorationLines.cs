using System.Collections;
using UnityEngine;
/// <summary>
/// Este script es para la animación de entrada de las líneas de decoración que hay en el juego.
/// Además se le puede dar un fade a dichas líneas.
/// </summary>
public class DecorationLines : MonoBehaviour
{
    public Transform[] PadLines; //Array de las líneas de decoración del pad 
    public Transform[] LeftLines; //Líneas de decoración de la izquierda
    public Transform[] RightLines; //Líneas de decoración de la derecha
    public AnimationCurve animation; //Curva de animación de las líneas

    void Start()
    {
        StartCoroutine(PlaceGUIDecoration()); //Se activa la animación inmediatamente al comenzar el juego
        foreach (var line in PadLines)
        {
            //Entrada de E, Alpha final y tiempo de fade
            line.SendMessage("Fade", new float[] { 0, 1, 0.75f }); //Se lanza el mensaje fade a las líneas de decoración del pad
        }

    }
    /// <summary>
    /// Rutina con la animación de las líneas de decoración de la derecha y de la izquierda.
    /// </summary>
    IEnumerator PlaceGUIDecoration()
    {
        float elapsedTime = 0;
        float animationTime = 1;
        var leftPositions = new Vector3[LeftLines.Length];
        var rightPositions = new Vector3[RightLines.Length];

        //Se calcula los vértices de las líneas izquierda y derecha
        for (int i = 0; i < LeftLines.Length; i++)
        {
            leftPositions[i] = LeftLines[i].localPosition;
            LeftLines[i].SendMessage("Fade", new float[] { 0, 1, 1.5f });
        }
        for (int i = 0; i < RightLines.Length; i++)
        {
            rightPositions[i] = RightLines[i].localPosition;
            RightLines[i].SendMessage("Fade", new float[] { 0, 1, 1.5f });
        }
        while (elapsedTime < animationTime)
        {
            //Curva de animación
            var t = animation.Evaluate(elapsedTime / animationTime);
            for (int i = 0; i < LeftLines.Length; i++)
                LeftLines[i].localPosition = Vector3.Lerp(leftPositions[i] - Vector3.left, leftPositions[i], t); //Mov. de dcha a izda

            for (int i = 0; i < RightLines.Length; i++)
                RightLines[i].localPosition = Vector3.Lerp(rightPositions[i] - Vector3.right, rightPositions[i], t); //Mov. de izda a dcha

            yield return 0;
            elapsedTime += Time.deltaTime;
        }

    }
}
