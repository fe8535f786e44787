/*
 * Event data naming one instrument side and the full list of stream sources for it; the list
 * passed in is kept as is.
 */
using System;
using System.Collections.Generic;

namespace CyveZo.App.Model
{
	public class AllStreamSourcesUpdatedEventArgs : EventArgs
	{
		public AllStreamSourcesUpdatedEventArgs(HearingInstrumentSide side, IReadOnlyList<StreamSource> streamSources)
		{
			Side = side;
			StreamSources = streamSources;
		}

		public HearingInstrumentSide Side { get; }

		public IReadOnlyList<StreamSource> StreamSources { get; }
	}
}
