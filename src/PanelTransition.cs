/*
 * Base class for panels that slide between an original position and the local origin. Start places
 * the panel at GetOriginalPos and then calls OnStart. TogglePanel switches between show and hide,
 * and each starts a coroutine that moves the panel toward its target and stops any move still
 * running. New toggles are ignored for 0.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class PanelTransition : MonoBehaviour
{
    private static readonly float TRANSITION_SPEED = 1.5f;

    IEnumerator animationMovePanel;

    private bool IsShowing { get; set; }

    protected abstract GameObject GetPanel();

    protected abstract Vector3 GetOriginalPos();

    void Start()
    {
        GetPanel().transform.localPosition = GetOriginalPos();
        OnStart();
    }
    
    protected abstract void OnStart();

    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {
    }

    protected virtual float GetSpeed()
    {
        return TRANSITION_SPEED;
    }
    
    IEnumerator AnimationMovePanel(Vector3 posDes)
    {
        float time = 0f;
        while(time <= 1f)
        {
            time += Time.deltaTime;
            // Moves from the current position, not the start position. At speed 1.5 the factor
            // reaches 1 after about 0.67 seconds and snaps the panel to the target; the loop ends
            // after about one second.
            Vector3 pos = Vector3.Lerp(GetPanel().transform.localPosition, posDes, GetSpeed() * time);
            GetPanel().transform.localPosition = pos;
            yield return new WaitForEndOfFrame();
        }
    }

    private void OnShowPanel()
    {
        if (animationMovePanel != null)
        {
            StopCoroutine(animationMovePanel);
        }
        animationMovePanel = AnimationMovePanel(Vector3.zero);
        StartCoroutine(animationMovePanel);
        IsShowing = true;
        OnShow();
    }

    private void OnHidePanel()
    {
        if(animationMovePanel != null)
        {
            StopCoroutine(animationMovePanel);
        }
        IsShowing = false;
        animationMovePanel = AnimationMovePanel(GetOriginalPos());
        StartCoroutine(animationMovePanel);
        OnHide();
    }

    private bool canToggle = true;
    /// <summary>
    /// Switches the panel immediately, then reopens toggling after 0.5 seconds.
    /// </summary>
    IEnumerator WaitToReToggle()
    {
        if (!IsShowing)
        {
            OnShowPanel();
        }
        else
        {
            OnHidePanel();
        }
        yield return new WaitForSeconds(0.5f);
        canToggle = true;
    }

    public void TogglePanel()
    {
        if (canToggle)
        {
            canToggle = false;
            StartCoroutine(WaitToReToggle());
        }
    }
}
