// Stand-in for MarkdownSharp: hands the text on to Markdig. Not the real library.
using Markdig;

namespace MarkdownSharp
{
	public class MarkdownOptions
	{
		public bool AutoHyperlink { get; set; }
		public bool AutoNewlines { get; set; }
		public bool EncodeProblemUrlCharacters { get; set; }
		public bool LinkEmails { get; set; }
		public bool StrictBoldItalic { get; set; }
	}

	public class Markdown
	{
		readonly MarkdownPipeline _pipeline;

		public Markdown(MarkdownOptions options)
		{
			options ??= new MarkdownOptions();
			var builder = new MarkdownPipelineBuilder();
			// Bare URLs (AutoHyperlink) and mailto:/e-mail links (LinkEmails); <url> and <mail@host> autolinks are CommonMark anyway.
			if (options.AutoHyperlink || options.LinkEmails) builder.UseAutoLinks();
			if (options.AutoNewlines) builder.UseSoftlineBreakAsHardlineBreak();
			// EncodeProblemUrlCharacters: Markdig always percent-encodes link URLs. StrictBoldItalic: CommonMark
			// emphasis rules already keep intraword underscores literal; Markdig offers no further switch.
			_pipeline = builder.Build();
		}

		public string Transform(string text) => global::Markdig.Markdown.ToHtml(text ?? "", _pipeline);
	}
}
