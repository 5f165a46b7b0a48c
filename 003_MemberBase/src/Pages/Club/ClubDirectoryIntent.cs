/*
 * Intent that carries a selected region and a selected club; DirectoryClubDetails reads the club
 * to fill its page.
 */
using App.Platform.Forms.Pages;
using Member.Base.Api.Models.Serialize.Directory;


namespace Member.Base.Pages.Club
{
	public class ClubDirectoryIntent : EmptyIntent
	{
		public Brasalia.Core.Api.Models.Serialize.Region.Index SelectedRegion { get; set; }
		public Show SelectedClub { get; set; }
	}
}
