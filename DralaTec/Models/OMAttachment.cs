/*
 * Models a file attached to another object, which is identified by its ID and type name, and
 * carries the file bytes and metadata. CreateNewImageAttachment builds a new attachment from a
 * local image path, reading its bytes through FileManager and marking it new and deletable.
 */
using DralaTec.Common;
using Newtonsoft.Json;
using System;

namespace DralaTec.Models
{
    public class OMAttachment : OMPersistentObject
    {
        public Guid? AttachedObjectID { get; set; }
        public string AttachedObjectTypeName { get; set; }
        public string FileDescription { get; set; }
        public string Filename { get; set; }
        public byte[] FileBytes { get; set; }

        [JsonIgnore]
        string tempImagePath;
        public string TempImagePath 
        {
            get
            {
                // Until a path is set, this returns and stores a placeholder icon file name. Only
                // the field is JsonIgnore, so the public property value is still serialized.
                return tempImagePath ?? (tempImagePath = "outline_cloud_download_black_24dp.png");
            }
            set
            {
                SetProperty(ref tempImagePath, value);
            }
        }
        public int? FileSize { get; set; }
        public string ContentType { get; set; }

        public bool IsNew { get; set; }
        public bool IsDeletable { get; set; }
        public Guid? AttachmentTypeID { get; set; }

        public static OMAttachment CreateNewImageAttachment(string filePath, Guid? attachedObjectID, string attachedObjectTypeName)
        {
            var result = new OMAttachment
            {
                ObjectID = Guid.NewGuid(),
                FileBytes = FileManager.Instance.GetFileBytes(filePath),
                TempImagePath = filePath
            };
            result.FileSize = result.FileBytes.Length;
            // Takes the text after the last '/': '/photos/a.jpg' gives 'a.jpg'. A path with no '/'
            // is kept whole, because LastIndexOf returns -1.
            result.Filename = filePath.Substring(filePath.LastIndexOf("/") + 1);
            result.CreatedDateTime = DateTime.Now;
            result.IsNew = true;
            result.IsDeletable = true;
            result.AttachedObjectTypeName = attachedObjectTypeName;
            result.AttachedObjectID = attachedObjectID;
            // Set to image/jpeg whatever the file's extension.
            result.ContentType = "image/jpeg";
            return result;
        }
    }
}
