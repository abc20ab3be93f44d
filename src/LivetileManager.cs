/// <summary>
/// Holds the tile templates as static XML strings. The tabs and line breaks inside each verbatim
/// literal are part of the string.
/// </summary>
public class LivetileManager : Singleton<LivetileManager>
{
    #region Templates

    // A wide template with a full image on the right side.
    private static string xmlWideString = @"<tile>
			<visual branding=""none"">
				<binding template=""TileWide310x150PeekImage05"" fallback=""TileWidePeekImage05"">
					<image id=""1"" src=""image1.png"" alt=""main image""/>
					<image id=""2"" src=""image2.png"" alt=""smaller image next to text""/>
					<text id=""1"">Text Field 1 (larger text)</text>
					<text id=""2"">Text Field 2</text>
				</binding>  
			</visual>
		</tile>";

    // A square with text and an image on top with a peek animation and two additional lines of text.
    private static string xmlSquareString = @"<tile>
			<visual branding=""none"">
				<binding template=""TileSquare150x150PeekImageAndText02"" fallback=""TileSquarePeekImageAndText02"">
					<image id=""1"" src=""image1"" alt=""main image""/>
					<text id=""1"">Text Field 1 (larger text)</text>
					<text id=""2"">Text Field 2</text>
				</binding>  
			</visual>
		</tile>";

    // A large tile with a text block with three paragraphs of text, and two larger 
    // text snippets. 
    private static string xmlLargeString = @"<tile>
  			<visual version=""2"">
   				<binding template=""TileSquare310x310BlockAndText02"">
      				<image id=""1"" src=""image1.png"" alt=""alt text""/>
      				<text id=""1"">Text Field 1 (block text)</text>
      				<text id=""2"">Text Field 2 (larger text)</text>
      				<text id=""3"">Text Field 3 (larger text)</text>
      				<text id=""4"">Text Field 4</text>
     				<text id=""5"">Text Field 5</text>
      				<text id=""6"">Text Field 6</text>
     				<text id=""7"">Text Field 7</text>
   				 </binding>  
  			</visual>
		</tile>";

    /// <summary>
    /// In these verbatim strings, doubled quotes produce single quote characters in the XML. This
    /// template has a visual element and no binding.
    /// </summary>
    private static string xmlAll = @"<tile>
  			<visual version=""2"" branding=""none"">
  			</visual>
		</tile>";

    #endregion Templates
}
