using System;
using System.Linq;

namespace ScriptEditor.Model
{
	/// <summary>
	/// Static events keep their handlers reachable for the process lifetime until they are removed.
	/// </summary>
	internal static class DocumentEvents
	{
		/// <summary>
		/// Fires when a document is set to be the active tab in the editor
		/// </summary>
		public static event Action<Guid> OnSetActiveDocument;
		/// <summary>
		/// With no handlers this does nothing. Handlers run synchronously on the caller's thread,
		/// and an exception from one skips the rest and reaches the caller.
		/// </summary>
		public static void FireSetActiveDocument(Guid scriptId)
		{
			if (OnSetActiveDocument != null)
				OnSetActiveDocument(scriptId);
		}
		
		/// <summary>
		/// Fires when the modified state of a document changes
		/// </summary>
		public static event Action<Guid> OnDocumentModifiedStateChange;
		/// <summary>
		/// Only the id is passed, so handlers must read the new modified state from the document
		/// themselves.
		/// </summary>
		public static void FireDocumentModifiedStateChange(Guid scriptId)
		{
			if (OnDocumentModifiedStateChange != null)
				OnDocumentModifiedStateChange(scriptId);
		}
				
		/// <summary>
		/// Fires when a document closes
		/// </summary>
		public static event Action<Guid> OnCloseDocument;
		public static void FireCloseDocument(Guid scriptId)
		{
			if (OnCloseDocument != null)
				OnCloseDocument(scriptId);
		}

		/// <summary>
		/// Fires when a document opens
		/// </summary>
		public static event Action<Guid> OnOpenDocument;
		public static void FireOpenDocument(Guid scriptId)
		{
			if (OnOpenDocument != null)
				OnOpenDocument(scriptId);
		}

		/// <summary>
		/// Fires when a file gets saved for any reason
		/// </summary>
		public static event Action<Guid> OnSaveDocument;
		public static void FireSaveDocument(Guid scriptId)
		{
			if (OnSaveDocument != null)
				OnSaveDocument(scriptId);
		}
		
		/// <summary>
		/// Fires when a new untitled document opens.  If the user opens
		/// an existing document from disk, this event will not fire.
		/// To monitor files opened from disk, use DocumentEvents.OnOpenDocument
		/// </summary>
		public static event Action<Guid> OnNewDocument;
		public static void FireNewDocument(Guid scriptId)
		{
			if (OnNewDocument != null)
				OnNewDocument(scriptId);
		}
		
		/// <summary>
		/// Fires when the name of a document changes
		/// </summary>
		public static event Action<Guid> OnDocumentNameChange;
		public static void FireDocumentNameChange(Guid scriptId)
		{
			if (OnDocumentNameChange != null)
				OnDocumentNameChange(scriptId);
		}
	}

	public class NewScriptUserInterfaceArgs : EventArgs
	{
		public bool CreateScript { get; set; }
		public string FileName { get; set; }
		public string Script { get; set; }
	}
}
