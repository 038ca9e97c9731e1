// Stand-in for the Google GData YouTube client library, which is not served: a sign-in service
// that is not rebuilt. It holds the video an upload describes; Upload refuses the sign-in, as no
// YouTube account can be reached from here.
using System;
using System.Collections.Generic;

namespace Google.GData.Client
{
    public class InvalidCredentialsException : Exception
    {
        public InvalidCredentialsException(string message) : base(message) { }
    }

    public class MediaFileSource
    {
        public MediaFileSource(string fileName, string contentType)
        {
            FileName = fileName;
            ContentType = contentType;
        }

        public string FileName { get; private set; }
        public string ContentType { get; private set; }
    }
}

namespace Google.GData.Extensions.MediaRss
{
    public class MediaCategory
    {
        public MediaCategory(string value, string scheme)
        {
            Value = value;
            Scheme = scheme;
        }

        public string Value { get; private set; }
        public string Scheme { get; private set; }
    }
}

namespace Google.YouTube
{
    using Google.GData.Client;
    using Google.GData.Extensions.MediaRss;

    public class YouTubeRequestSettings
    {
        /// <summary>
        /// Only the user name is kept; the application name, client, developer key and password are
        /// dropped. The GData library uses them to sign in.
        /// </summary>
        public YouTubeRequestSettings(string applicationName, string client, string developerKey, string userName, string password)
        {
            UserName = userName;
        }

        public string UserName { get; private set; }
    }

    public class YouTubeEntry
    {
        public bool Private { get; set; }
        public MediaFileSource MediaSource { get; set; }
    }

    public class Video
    {
        public Video()
        {
            Tags = new List<MediaCategory>();
            YouTubeEntry = new YouTubeEntry();
        }

        public string Title { get; set; }
        public List<MediaCategory> Tags { get; private set; }
        public string Keywords { get; set; }
        public string Description { get; set; }
        public YouTubeEntry YouTubeEntry { get; private set; }
        public string VideoId { get; set; }
    }

    public class YouTubeRequest
    {
        private readonly YouTubeRequestSettings _settings;

        public YouTubeRequest(YouTubeRequestSettings settings)
        {
            _settings = settings;
        }

        public Video Upload(Video video)
        {
            // Every upload throws InvalidCredentialsException and sends nothing. The GData library
            // uploads the video and returns the entry the server made.
            throw new InvalidCredentialsException("No YouTube sign-in can be reached for " + _settings.UserName);
        }
    }
}
