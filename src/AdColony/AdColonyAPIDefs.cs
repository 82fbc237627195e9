using System.Runtime.InteropServices;

namespace AdColony
{	
	/*! @enum Advertising audience gender
    @const AdMetadataGenderTypeUnknown Unknown gender type
    @const AdMetadataGenderTypeMale Male gender type
    @const AdMetadataGenderTypeFemale Female gender type
*/
	public enum AdMetadataGenderType : int
	{
		//! @var AdMetadataGenderUnknown Unknown gender type
		Unknown 							   = 0,
		//! @var AdMetadataGenderMale Male gender type
		Male 							   = 1,
		//! @var AdMetadataGenderFemale Female gender type
		Female 							   = 2
	};
	
	/*! @enum Advertising audience marital status
    @const AdMetadataMaritalStatusTypeUnknown Unknown marital status
    @const AdMetadataMaritalStatusTypeSingle Single status
    @const AdMetadataMaritalStatusTypeMarried Married status
*/
	public enum AdMetadataMaritalStatusType : int
	{
		//! @var AdMetadataMaritalStatusUnknown Unknown marital status
		Unknown 							   = 0,
		//! @var AdMetadataMaritalStatusSingle Single status
		Single 							   = 1,
		//! @var AdMetadataMaritalStatusMarried Married status
		Married 							   = 2
	};
	
	/*! @enum Advertising audience education level
    @const AdMetadataEducationLevelTypeUnknown Unknown education level
    @const AdMetadataEducationLevelTypeGradeSchool Some grade school
    @const AdMetadataEducationLevelTypeSomeHighSchool Some high school
    @const AdMetadataEducationLevelTypeHighSchool High school
    @const AdMetadataEducationLevelTypeSomeCollege Some college
    @const AdMetadataEducationLevelTypeAssociateDegree Associates degree
    @const AdMetadataEducationLevelTypeBachelorDegree Bachelors degree
    @const AdMetadataEducationLevelTypeGraduateDegree Graduate degree
*/
	public enum AdMetadataEducationLevelType : int
	{
		//! @var AdMetadataEducationLevelUnknown Unknown education level
		Unknown 							   = 0,
		//! @var AdMetadataEducationLevelGradeSchool Some grade school
		GradeSchool 							   = 1,
		//! @var AdMetadataEducationLevelSomeHighSchool Some high school
		SomeHighSchool 							   = 2,
		//! @var AdMetadataEducationLevelHighSchool High school
		HighSchool 							   = 3,
		//! @var AdMetadataEducationLevelSomeCollege Some college
		SomeCollege 							   = 4,
		//! @var AdMetadataEducationLevelAssociateDegree Associates degree
		AssociateDegree 							   = 5,
		//! @var AdMetadataEducationLevelBachelorDegree Bachelors degree
		BachelorDegree 							   = 6,
		//! @var AdMetadataEducationLevelGraduateDegree Graduate degree
		GraduateDegree 							   = 7
	};
	
	/*! @enum AdColony orientation API
    @const AdColonyOrientationTypePortrait iOS 6 compatible orientation API
    @const AdColonyOrientationTypeLandscape iOS 6 compatible orientation API
    @const AdColonyOrientationTypeAll iOS 6 compatible orientation API
*/
	public enum AdOrientationType : int
	{
		//!	@var AdColonyOrientationPortrait iOS 6 compatible orientation API
		AdColonyOrientationPortrait 							   = 0,
		//!	@var AdColonyOrientationLandscape iOS 6 compatible orientation API
		AdColonyOrientationLandscape 							   = 1,
		//!	@var AdColonyOrientationAll iOS 6 compatible orientation API
		AdColonyOrientationAll 							   = 2
	};
	
	/*! @enum In-app purchase user's engagement type
    @const AdColonyIAPEngagementEndCard Indicates that an in-app purchase worth tracking occurred during display of the ad end-card.
    @const AdColonyIAPEngagementOverlay Indicates that an in-app purchase worth tracking occurred during display of the ad overlay.
*/
	public enum AdsIAPEngagementType : int
	{
		//!	@var AdColonyIAPEngagementEndCard Indicates that an in-app purchase worth tracking occurred during display of the ad end-card.
		AdColonyIAPEngagementEndCard 							   = 0,
		//!	@var AdColonyIAPEngagementOverlay Indicates that an in-app purchase worth tracking occurred during display of the ad overlay.
		AdColonyIAPEngagementOverlay 							   = 1
	};
	
	/*! @enum AdColony advertising unit types.
    @const AdColonyZoneTypeInterstitial Interstitial ad	
    @const AdColonyZoneTypeBanner Banner ad
    @const AdColonyZoneTypeNative Native ad
*/
	public enum AdZoneType : int
	{
		//! @var AdColonyZoneTypeInterstitial Interstitial ad
		AdColonyZoneTypeInterstitial 							   = 0,
		//! @var AdColonyZoneTypeBanner Banner ad
		AdColonyZoneTypeBanner 							   = 1,
		//! @var AdColonyZoneTypeNative Native ad
		AdColonyZoneTypeNative 							   = 2
	};
}
