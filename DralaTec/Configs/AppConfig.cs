/*
 * Holds app-wide settings as static fields read across the app: names of the local files, the Web
 * API base address, server public keys and the master-data classes kept offline. Apart from the
 * const, the fields are static and not readonly, so code can reassign them at run time.
 */
using System.Collections.Generic;

namespace DralaTec.Configs
{
    public class AppConfig
    {
        public const string DataSyncServiceName = "com.ixterio.simplicity.datasyncservice";
        /// <summary>
        /// Null until some code assigns it.
        /// </summary>
        public static Models.MobileSettings CurrentMobileSettings;
        /// <summary>
        /// A new name here gives an empty database, and a new DBSyncFileName a missing stamp file,
        /// so the next SyncDatabase downloads every table in full.
        /// </summary>
        public static string DBFileName = "database1.db";
        public static string DBSyncFileName = "dbsync1.dat";
        public static string SettingsFileName = "settings.dat";
        /// <summary>
        /// Same value as Database.Namespace, which is the one the type lookups use.
        /// </summary>
        public static string ModelsNamespace = "DralaTec.Models";
        /// <summary>
        /// Ends with a slash because routes such as api/MasterData/X and the sync record routes are
        /// appended directly.
        /// </summary>
        public static string WebAPIUrl = "https://fms.example/fms-webapi/";
        public static List<string> ServerPublicKeys = new List<string>() {
            @"3082010A0282010100B6AA77455BDCA8941E0367BB2E76ADA588B93A642C617969C8548F86EC92B372A3A8E80975E4F2850251681256DCEC33703060424403FB8951B25402ABED7061E8C65B26866A0AF03EC3EC88180C4ACD8A1DAD8D3A950B16A3CD3985B864A09E415EEBB8D5A06A49A4F762B621DF9B29F1680670A29CBE67AEBE8A18042A0088386849FB6651EF8A577FAF40E9EB2DB04BF3A422A2318B252B31018390D0C69F16661B0119A22A2F775E770B08E9D01B20B00E3B79D78D3B9D6FFE9F7633967E6B8B12081CF446F7063E8C5D593A9E611ED014CA7098D0C8DD084891CEFCD8656A4456B6C11BC724776E42DFBD3AD08E45DDAA4CA02D9DD17DAE16FCA5C5A33D0203010001" ,
            @"3082010A02820101009D4D026FBDBCB246028EC457B1B80807888AFE5F78C7C9195BBD4AEB3122A9B1648BECD95E5DABE7893B63AA3BEA12B59E2814C522F2FA149D75251B65E959F2CCD7A2765B7973F213394E096A1BD10931DD1734B45FD4CA3F06A807309225BA5C78F6F33B11376987E0B709459C16742767C2378E2BB355B5B284718FC6AD67C6CDFED716F61B9E5053D9671E99C3644B6656FFF4AF217E8A58DC6BA1B4365CDF3E9BFB3858D44CC54507969A2957719443114D38F79A9BEA2AC8242239059E2C36255EF3E434C5F56985BDA5320F5328DF7286ABD241EE6319B4F833524317909C874D555F7B32D77CD93DF13AC3B2B9BDECAB32C19FEF8BCC56DA7D1FB26F0203010001" ,
            @"3082010a0282010100b9e77f5d28852586aa3b94aa5af0fc37fcb1cd3bcc89b2ffb0602e861b6f51a0c1bd833f09876cbbc221c1bf59ef79124c6341a14d2caac3478ac633baf6fcc852ca6979f45801d9d55a09dfd847a9941b6019fb5cf593bae0e7a2dcc954daca104c18d10262a2d04556e64255f174f5a25dcf25c7fbc7503917778d352b3a93f0212606fc905546c01f1bad12b1552d87014f4f067948e6ecb0a0e008eeadd367e555a8b60e6868dc2f9ba1f2e5695982ea0e277eeac7a151e92cb776936c0cfff1a27792ca187b7424c3299f2f2815e3ed9ce300a7975f0bf2c44122b2497fac8fecd8decea16b5271d6ccf8c8903afc2cca6e7838a8d1628c2c606d53bf9f0203010001"
        };
        /// <summary>
        /// Each entry is a simple class name from nameof and must resolve to a type in
        /// DralaTec.Models. The list order is the full download order. The name minus its first two
        /// characters is the MasterData route, so OMCostCentre is fetched from
        /// api/MasterData/CostCentre.
        /// </summary>
        public static string[] OfflineClasses = new string[] {

            nameof(Models.OMApplicationSetting), nameof(Models.OMFMSSetting) , nameof(Models.OMFMSSettingZoneWBSItem), nameof(Models.OMFMSSettingZoneWBSItemGLSegmentValue),
            nameof(Models.OMBusinessEntity), nameof(Models.OMCostCentre), nameof(Models.OMChecklist), nameof(Models.OMChecklistItem), nameof(Models.OMChecklistResponse), nameof(Models.OMChecklistResponseSet),
            nameof(Models.OMCode), nameof(Models.OMCodeType), nameof(Models.OMContract), nameof(Models.OMContractLocation), nameof(Models.OMContractTypeOfService), nameof(Models.OMContractWorkMaterial),
            nameof(Models.OMContractWorkService), nameof(Models.OMEquipment), nameof(Models.OMEquipmentType), nameof(Models.OMGLAccount), nameof(Models.OMLocation), nameof(Models.OMLocationType), nameof(Models.OMVendor),
            nameof(Models.OMRole), nameof(Models.OMRoleFunction), nameof(Models.OMPosition), nameof(Models.OMPositionBusinessEntity), nameof(Models.OMPositionCostCentre), nameof(Models.OMPositionLocation), nameof(Models.OMPositionEquipment),
            nameof(Models.OMPositionTypeOfService), nameof(Models.OMFunction)
            };
    }
}
