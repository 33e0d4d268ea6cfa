/*
 * Saved-game contracts: a client opens a file by name and resolves conflicts either automatically
 * by strategy or manually through a callback. It then reads data or commits an update using the
 * returned metadata. Results arrive by callback with a status.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
		/// <summary>
		/// Receives the metadata and data of both conflicting versions, and a resolver through
		/// which the chosen metadata is passed.
		/// </summary>
		public delegate void ConflictCallback (IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

		public enum ConflictResolutionStrategy
		{
				/// <summary>
				/// Zero is UseLongestPlaytime, so it is also the default value of this type.
				/// </summary>
				UseLongestPlaytime = 0,
				UseOriginal = 1,
				UseUnmerged = 2,
		}

		public interface IConflictResolver
		{
				void ChooseMetadata (ISavedGameMetadata chosenMetadata);
		}

		public interface ISavedGameClient
		{
				void OpenWithAutomaticConflictResolution (string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

				void OpenWithManualConflictResolution (string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

				void ReadBinaryData (ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

				void ShowSelectSavedGameUI (string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);

				void CommitUpdate (ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

				void FetchAllSavedGames (DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);

				void Delete (ISavedGameMetadata metadata);
		}

		public interface ISavedGameMetadata
		{
				bool IsOpen { get; }

				string Filename { get; }

				string Description { get; }

				string CoverImageURL { get; }

				TimeSpan TotalTimePlayed { get; }

				DateTime LastModifiedTimestamp { get; }
		}

		/// <summary>
		/// Success is the only positive code and every failure is negative, so a sign check
		/// separates them.
		/// </summary>
		public enum SavedGameRequestStatus
		{
				Success = 1,
				TimeoutError = -1,
				InternalError = -2,
				AuthenticationError = -3,
				BadInputError = -4,
		}

		public enum SelectUIStatus
		{
				/// <summary>
				/// Both positive codes are non-failure outcomes; the negative codes are errors.
				/// </summary>
				SavedGameSelected = 1,
				UserClosedUI = 2,
				InternalError = -1,
				TimeoutError = -2,
				AuthenticationError = -3,
				BadInputError = -4,
		}
}
