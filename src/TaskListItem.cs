namespace PocketTimeCard {
	/// <summary>
	/// Represents a daily (time card) "task" structure.
	/// </summary>
	public class TaskListItem {

		int m_taskID;
		
		string m_description;

		string m_charge;

		string m_category;

		/// <summary>
		/// Begin, end and elapsed times are kept as text exactly as given; nothing here parses or
		/// checks them.
		/// </summary>
		string m_begin_time;

		string m_end_time;

		string m_elapsed_time;

		/* Flag for whether span should be displayed */
		bool m_ShowTimeSpan;

		/* True if multiple TimeCards exist for this task for this day. */
		bool m_bMultipleTimes;

		/* Flag for whether task is active (Online edits) or not (Offline) */
		bool m_bActiveTask;

    public int TaskID {
			get { return m_taskID; }
      set { m_taskID=value; }
    }

    public string Description {
      get { return m_description; }
      set { m_description = value; }
    }

		public string Charge {
      get { return m_charge; }
      set { m_charge = value; }
    }

		public string Category {
      get { return m_category; }
      set { m_category = value; }
    }

		public string BeginTime {
			get { return m_begin_time; }
			set { m_begin_time = value; }
    
		}

		public string EndTime {
			get { return m_end_time; }
			set { m_end_time = value; }
		}

		public string ElapsedTime {
			get { return m_elapsed_time; }
			set { m_elapsed_time = value; }
		}

		public bool ShowTimeSpan {
			get { return m_ShowTimeSpan; }
			set { m_ShowTimeSpan = value; }
		}

		public bool  MultipleTimes {
			get { return m_bMultipleTimes; }
			set { m_bMultipleTimes = value; }
		}

		public bool  ActiveTask {
			get { return m_bActiveTask; }
			set { m_bActiveTask = value; }
		}



		/// <summary>
		/// No argument is checked, so the text fields can be null.
		/// </summary>
		public TaskListItem(int taskID, string description, string charge, string category, string beginTime, string endTime, string elapsedTime, bool showTimeSpan, bool multipleTimes, bool activeTask ) {

			this.TaskID					= taskID;
			this.Description    = description;
			this.Charge					= charge;
			this.Category				= category;
			this.BeginTime			= beginTime;
			this.EndTime				= endTime;
			this.MultipleTimes	= multipleTimes;
			this.ElapsedTime		= elapsedTime;
			this.ShowTimeSpan		= showTimeSpan;
			this.ActiveTask			= activeTask;
		}


	}
}
