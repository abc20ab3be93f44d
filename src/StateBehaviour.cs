using UnityEngine;

/// <summary>
/// Base for objects whose state is saved; each registers with GameStateManager when enabled. The
/// save hooks are empty, so a subclass overrides only what it needs.
/// </summary>
public class StateBehaviour : RaycastMonoBehavior
{
	/// <summary>
	/// Registers this object with GameStateManager, which saves and loads only registered states.
	/// A subclass that declares its own OnEnable must call base.OnEnable().
	/// </summary>
	protected virtual void OnEnable()
	{
		GameStateManager manager = Singleton<GameStateManager>.Instance;
		if (manager != null)
			manager.AddState(this);
	}

	/// <summary>
	/// <para>The save key of this object.</para>
	/// <para>THIS ID SHOULD BE UNIQUE FOR THE ENTIRE GAME.</para>
	/// <para>IF THIS IS NULL THE OBJECT WILL HAVE NO SAVE PERSISTANCE AND WILL BE HIGHLY INEFFICENT.</para>
	/// </summary>
	public virtual string UniqueID { 
		// Returning null means no save persistence; a non-null id must be unique across the whole
		// game.
		get{ return null; }
	}
	
	/// <summary>
	/// Saves the state.
	/// </summary>
	/// <param name='ctx'>
	/// The save state context.
	/// </param>
	public virtual void Save (StateContext ctx)
	{
		
	}
	
	/// <summary>
	/// Loads the state.
	/// </summary>
	/// <param name='ctx'>
	/// The save state context.
	/// </param>
	public virtual void Load (StateContext ctx)
	{
		
	}
	
	public virtual void StateContextNotFound ()
	{
		
	}
	
	public virtual void Postload ()
	{
		
	}
}
