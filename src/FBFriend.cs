/*
 * Holds a friend's profile fields and avatar texture, and notifies listeners through
 * AvatarDownloadedEvent whenever the texture is assigned.
 */
using UnityEngine;
using System;


public class FBFriend
{
    public string ID;
    public string Name;
    public string FirstName;
    public string LastName;
    public string AvatarURL;
    private Texture2D _AvatarTexture;
    public bool appInstalled;

    public FBFriend(string id, string name, string firstName, string lastName, string avatarURL, bool haveAppInstalled)
    {
        ID = id;
        Name = name;
        FirstName = firstName;
        LastName = lastName;
        AvatarURL = avatarURL;
        // Goes through the property, but no handler can be attached yet during construction, so no
        // event is raised.
        AvatarTexture = null;
        appInstalled = haveAppInstalled;
    }

    public event Action AvatarDownloadedEvent;
    public Texture2D AvatarTexture
    {
        get
        {
            return _AvatarTexture;
        }
        set
        {
            _AvatarTexture = value;
            if (AvatarDownloadedEvent != null)
                AvatarDownloadedEvent();
        }
    }
}
