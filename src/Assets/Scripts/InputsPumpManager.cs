/*
 * Measures button mashing. While the pump is active, each accepted press of a key in checkKeys
 * raises pumpValue within 0 to 1, idle time drains it, and frequency counts recent alternating
 * presses inside a sliding window. Update does nothing until StartPump sets pumpActive and resets
 * the state, and StopPump ends the session and zeroes the value. Reaching 1 broadcasts
 * OnPumpValueMax to this object and its children. All timing comes from TimeManager's master
 * source.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputsPumpManager : MonoBehaviour
{
    /// <summary>
    /// An empty array makes Update return at once.
    /// </summary>
    public KeyCode[] checkKeys;
    public bool mustAlternateKeys = true;
    /// <summary>
    /// A repeated key gets this fraction removed; with the defaults that is 0.1 - 0.025 = 0.075.
    /// </summary>
    public float alternateKeysMalusFactor = 0.25f;
    public float pumpIncrement = 0.1f;
    public float pumpNaturalDecrement = 0.1f;
    public bool constantNaturalDecrement = true;
    public float maxPumpNaturalDecrement = 2f;
    /// <summary>
    /// This is the window in seconds for counting presses into frequency.
    /// </summary>
    public float frequencyBufferTimer = 2.6f;
    /// <summary>
    /// This is how long, in seconds, input must be idle before draining starts.
    /// </summary>
    public float timeBeforeNaturalDecrement;
    public float naturalDecrementAcc;
    /// <summary>
    /// A value of 0 or below disables it. Above this pumpValue, each increment is multiplied by
    /// harderPumpFactor.
    /// </summary>
    public float harderPumpAt = -1;
    public float harderPumpFactor = 0.75f;
    protected float lastInputTime = -1f;
    protected bool pumpActive;
    protected float pumpValue;
    /// <summary>
    /// This is null after StartPump, so the first press never counts as a repeat.
    /// </summary>
    protected KeyCode? lastKeyCode;
    protected List<float> frequencyBuffer = new List<float>();
    protected int frequency;
    /// <summary>
    /// This is the current drain rate per second, reset to pumpNaturalDecrement on every accepted
    /// press.
    /// </summary>
    protected float naturalDecrement;

    public float PumpValue
    {
        get
        {
            return pumpValue;
        }
        set
        {
            pumpValue = value;
        }
    }

    public int Frequency
    {
        get
        {
            return frequency;
        }
    }

    public bool PumpActive
    {
        get
        {
            return pumpActive;
        }
    }

    void StartPump()
    {
        pumpValue = 0;
        pumpActive = true;
        lastInputTime = -1;
        lastKeyCode = null;
        frequencyBuffer.Clear();
        frequency = 0;
        naturalDecrement = pumpNaturalDecrement;
    }

    void StopPump()
    {
        pumpActive = false;
        // The frequency buffer is left as is; StartPump clears it.
        pumpValue = 0;
    }

    void Update()
    {
        if (checkKeys.Length <= 0)
        {
            return;
        }
        else if (pumpActive)
        {
            float now = TimeManager.Instance.MasterSource.TotalTime;
            float delta = TimeManager.Instance.MasterSource.DeltaTime;
            /* tiempo mínimo entre pulsaciones para contarlas */
            float minTimeKeyPulse = 0.05f;
            if (mustAlternateKeys)
            {
                // The minimum gap between accepted presses is 0.05 s, or 0.025 s when alternating
                // is required.
                minTimeKeyPulse = 0.025f;
            }

            if ((now - lastInputTime) > minTimeKeyPulse)
            {
                /* checkeamos si en el último frame se ha pulsado alguna de las teclas esperadas */
                bool pressedKey = false;
                KeyCode? tempKeyCode = null;
                // Only the first matching key in array order counts per frame.
                foreach (KeyCode key in checkKeys)
                {
                    if (Input.GetKeyDown(key))
                    {
                        pressedKey = true;
                        tempKeyCode = key;
                        break;
                    }
                }
                /* si pulsaron la misma tecla que el frame anterior y tenemos el flag o bien las
                 * teclas para pulsar son las mismas y van en serio, penalizamos y no contamos frecuencia */
                float increment = pumpIncrement;
                bool isValidFrequency = false;
                if (pressedKey)
                {
                    lastInputTime = now;
                    increment = pumpIncrement;
                    isValidFrequency = true;
                    // For example, with keys A and B, pressing A twice gives 0.075 and is left out
                    // of frequency. With a single key, repeats are never penalised.
                    if ((tempKeyCode == lastKeyCode) && (mustAlternateKeys) && (checkKeys.Length>1))
                    {
                        increment -= increment * alternateKeysMalusFactor;
                        isValidFrequency = false;
                    }
                    if ((harderPumpAt > 0) && (pumpValue > harderPumpAt))
                    {
                        // This stacks with the repeat penalty: 0.1 × 0.75 × 0.75 = 0.05625.
                        increment *= harderPumpFactor;
                    }
                    lastKeyCode = tempKeyCode;
                    pumpValue += increment;
                    // This is checked before clamping, so every press made while already full
                    // broadcasts again.
                    if (pumpValue >= 1)
                    {
                        gameObject.BroadcastMessage("OnPumpValueMax", SendMessageOptions.DontRequireReceiver);
                    }
                    pumpValue = Mathf.Clamp(pumpValue, 0.0f, 1.0f);
                    if (isValidFrequency)
                    {
                        frequencyBuffer.Add(now);
                    }
                    naturalDecrement = pumpNaturalDecrement;
                }
                if (frequencyBuffer.Count > 0)
                {
                    /* vamos desde el final al principio para ir eliminando sin tener en cuenta índices vivos */
                    for (int i = frequencyBuffer.Count - 1; i >= 0; i--)
                    {
                        if (now > (frequencyBuffer[i] + frequencyBufferTimer))
                        {
                            frequencyBuffer.RemoveAt(i);
                        }
                    }
                }
                frequency = frequencyBuffer.Count;
            }
            else
            {
                // Presses that come too fast are only logged. They change neither the value nor
                // lastInputTime.
                foreach (KeyCode key in checkKeys)
                {
                    if (Input.GetKeyDown(key))
                    {
                        Debug.Log("pressed key too fast" + key.ToString() + "t" + (now - lastInputTime));
                    }
                }
            }
            /* pérdida en la barra si no pulsamos en un tiempo; si es constante
             * se resta lo mismo siempre, si no, se acelera */
            if (pumpNaturalDecrement > 0 && (now - lastInputTime) >= timeBeforeNaturalDecrement)
            {
                if (!constantNaturalDecrement)
                {
                    // The rate grows by naturalDecrementAcc per second, up to the cap. For
                    // example, with an acceleration of 1, after 0.5 s the rate rises from 0.1 to
                    // 0.6.
                    naturalDecrement += naturalDecrementAcc * delta;
                    naturalDecrement = Mathf.Clamp(naturalDecrement, 0, maxPumpNaturalDecrement);
                }
                pumpValue -= naturalDecrement * delta;
                pumpValue = Mathf.Clamp(pumpValue, 0.0f, 1.0f);
            }
        }
    }
}
