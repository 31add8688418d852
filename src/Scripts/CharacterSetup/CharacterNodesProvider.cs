using UnityEngine;

// Paths of the body's mesh nodes, relative to the character's root; string.Empty means the body has no such node.
public interface CharacterNodesProvider
{
	string ArmLeft			{ get; }
	string ArmRight			{ get; }
	string Body				{ get; }
	
	string GloveLeft		{ get; }
	string GloveRight		{ get; }
	
	string SleeveLeft		{ get; }
	string SleeveRight		{ get; }
	
	string Head				{ get; }
	string Hair				{ get; }
	
	string BandanaPlayer	{ get; }
	string BandanaBandit	{ get; }
}
