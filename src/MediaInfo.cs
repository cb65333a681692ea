/*
 * Mutable record of a title, an artist, a sourceUrl, several long tick and size values, a track
 * number and a hidden flag, each reached through a Get and Set method pair. Setters store the
 * value exactly as given, with no range, null or ordering checks, so a start after its end or a
 * negative size is kept as is. Until set, strings read null, numbers read 0 and the flag reads
 * false. The class holds no references to other types.
 */
#pragma warning disable 1591

public sealed class MediaInfo
{
    private string title;

    private string artist;

    private long startTicks;

    private long endTicks;

    /// <summary>
    /// Stored as a long, so values beyond int.MaxValue (2,147,483,647) fit without overflow.
    /// </summary>
    private long fileSize;

    private int trackNumber;

    private string sourceUrl;

    private long createdTicks;

    private long updatedTicks;

    private bool isHidden;

    public MediaInfo()
    {
    }

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public string GetArtist()
    {
        return artist;
    }

    public void SetArtist(string value)
    {
        artist = value;
    }

    public long GetStartTicks()
    {
        return startTicks;
    }

    public void SetStartTicks(long value)
    {
        startTicks = value;
    }

    public long GetEndTicks()
    {
        return endTicks;
    }

    public void SetEndTicks(long value)
    {
        endTicks = value;
    }

    public long GetFileSize()
    {
        return fileSize;
    }

    public void SetFileSize(long value)
    {
        fileSize = value;
    }

    public int GetTrackNumber()
    {
        return trackNumber;
    }

    public void SetTrackNumber(int value)
    {
        trackNumber = value;
    }

    public string GetSourceUrl()
    {
        return sourceUrl;
    }

    public void SetSourceUrl(string value)
    {
        sourceUrl = value;
    }

    public long GetCreatedTicks()
    {
        return createdTicks;
    }

    public void SetCreatedTicks(long value)
    {
        createdTicks = value;
    }

    public long GetUpdatedTicks()
    {
        return updatedTicks;
    }

    public void SetUpdatedTicks(long value)
    {
        updatedTicks = value;
    }

    public bool GetIsHidden()
    {
        return isHidden;
    }

    public void SetIsHidden(bool value)
    {
        isHidden = value;
    }
}

#pragma warning restore 1591
