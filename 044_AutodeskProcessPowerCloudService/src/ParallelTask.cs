namespace Autodesk.ProcessPower.CloudService
{
	using System;
	using System.Threading.Tasks;

	/// <summary>
	/// class to encapsulate parallel tasks along with some state
	/// like the success flag and the error if one occurred
	/// </summary>
	public class ParallelTask
	{
		/// <summary>
		/// Holds the failure of the work item. Error exposes it read-only, so only derived classes
		/// can record an exception.
		/// </summary>
		protected Exception m_ex = null;
		/// <summary>
		/// Service the task's calls go through. Stored as passed, so a null service is accepted
		/// here and surfaces only when a derived Run uses it.
		/// </summary>
		protected CloudDocumentService m_docService = null;

		/// <summary>
		/// Constructor for the ParallelTask gets the Document Service
		/// </summary>
		/// <param name="docService">Cloud document service on which calls would be made</param>
		public ParallelTask(CloudDocumentService docService)
		{
			// No null check, so a task may be constructed without a service.
			this.m_docService = docService;
		}

		/// <summary>
		/// Virtual function to define the actual task which would be called from RUN
		/// </summary>
		/// <returns>Dummy flag</returns>
		public virtual Task<bool> Run()
		{
			// Do nothing
			return Task.FromResult(true);
		}

		/// <summary>
		/// Flag which determine the state of the task
		/// </summary>
		public bool Success
		{
			// Not set by this base class. It stays false until a derived Run or the caller assigns
			// it, even though the base Run reports true.
			get;
			set;
		}

		/// <summary>
		/// Error encounter while executing the task
		/// </summary>
		public Exception Error
		{
			// Null while no failure has been recorded.
			get { return m_ex; }
		}

		/// <summary>
		/// To access the Document Service for this task instance
		/// </summary>
		public CloudDocumentService DocumentService
		{
			get { return m_docService; }
		}

	}
}
