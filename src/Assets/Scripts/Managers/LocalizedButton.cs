/*
 * Forwards click, enter and leave on a label's clip to the scene's SAB2_Interface, passing itself
 * so the interface knows which button fired; the interface is looked up by the "Interface" tag
 * when each button is built.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

public class LocalizedButton
{
	public enum Alignment
	{
		left,
		center
	}
	
	public MovieClip mc;
	
	protected SAB2_Interface gameInterface;
	
	public LocalizedButton(MovieClip _mc)
	{
		mc = _mc;
		gameInterface = GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>();
		
		mc.addEventListener(MouseEvent.CLICK, OnClick);
		mc.addEventListener(MouseEvent.MOUSE_ENTER, OnEnter);
		mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnLeave);
	}
	
	private void OnClick(CEvent evt)
	{
		gameInterface.OnTranslationBtnsClick(this);
	}
	
	private void OnEnter(CEvent evt)
	{
		gameInterface.OnTranslationBtnsEnter(this);
	}
	
	private void OnLeave(CEvent evt)
	{
		gameInterface.OnTranslationBtnsLeave(this);
	}
}
