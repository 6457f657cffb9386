/*
 * Holds the signed-in user's profile fields, a friend list and an avatar texture; assigning the
 * texture raises AvatarDownloadedEvent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class FBUser
{
    public string FBId;
    public string Name;
    public string FirstName;
    public string LastName;
    public string AvatarUrl;
    /// <summary>
    /// Starts empty, and the constructor's Clear leaves it empty.
    /// </summary>
    public List<FBFriend> friendList = new List<FBFriend>();
    private Texture2D _AvatarTexture;

    public FBUser(string id, string name, string firstName, string lastName, string avatarUrl)
    {
        FBId = id;
        Name = name;
        FirstName = firstName;
        LastName = lastName;
        AvatarUrl = avatarUrl;
        AvatarTexture = null;
        friendList.Clear();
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
