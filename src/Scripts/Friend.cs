/*
 * Serializable record of a friend's id, name, level, stuff list and two counters. Only the two
 * counters can change, and only through Like.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Friend
{
	private readonly string _facebookId;
	private readonly string _name;
	private readonly int _level;
	private readonly List<Stuff> _stuff;
	private int _newStuff;
	private int _liked;

	public Friend(string id, string name, int level, List<Stuff> stuff, int newStuff, int liked) {
		_facebookId = id;
		_name = name;
		_level = level;
		_stuff = stuff;
		_newStuff = newStuff;
		_liked = liked;
	}

	public void Like() {
		// A like needs new stuff and no earlier like. It zeroes the new-stuff count and sets the
		// like flag to 1, so a second call does nothing.
		if (_newStuff > 0 && _liked == 0) {
			_newStuff = 0;
			_liked = 1;
		}
	}

	public List<Stuff> Stuff {
		get {
			return _stuff;
		}
	}

	public string Name {
		get {
			return _name;
		}
	}

	public int Level {
		get {
			return _level;
		}
	}

	public int Liked {
		get {
			return _liked;
		}
	}

	public string Id {
		get {
			return _facebookId;
		}
	}
}
